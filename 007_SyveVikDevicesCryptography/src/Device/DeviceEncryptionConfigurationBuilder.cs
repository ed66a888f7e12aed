/*
 * Fluent helper that writes device-encryption services into an IServiceCollection. Each Set method
 * adds a singleton under its interface type and returns the builder for chaining. Because these
 * are plain AddSingleton calls, setting the same service twice keeps both registrations, and a
 * single resolve yields the last one added.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using SyveVik.Devices.Cryptography.Device.KeyProviders;
using SyveVik.Devices.Cryptography.Device.Transform;
using SyveVik.Devices.Cryptography.KeyStream;
using SyveVik.Devices.Cryptography.Device.Encryption;

namespace SyveVik.Devices.Cryptography.Device
{
    public class DeviceEncryptionConfigurationBuilder
    {
        private readonly Microsoft.Extensions.DependencyInjection.IServiceCollection _services;

        public DeviceEncryptionConfigurationBuilder(IServiceCollection services)
        {
            _services = services;
        }

        /// <summary>
        /// The factory runs once, on the first request for IEncodedKeyProvider, and its result is
        /// reused.
        /// </summary>
        public DeviceEncryptionConfigurationBuilder SetEncodedKeyProvider<TEncodedKeyProvider>(Func<IServiceProvider, TEncodedKeyProvider> implementationFactory) where TEncodedKeyProvider : class, IEncodedKeyProvider
        {
            _services.AddSingleton<IEncodedKeyProvider>(implementationFactory);
            return this;
        }

        /// <summary>
        /// Registers the given instance as is.
        /// </summary>
        public DeviceEncryptionConfigurationBuilder SetEncodedKeyProvider<TEncodedKeyProvider>(TEncodedKeyProvider provider) where TEncodedKeyProvider : class, IEncodedKeyProvider
        {
            _services.AddSingleton<IEncodedKeyProvider>(provider);
            return this;
        }

        public DeviceEncryptionConfigurationBuilder SetCryptoTransformConfigurationFactory<TCryptoTransformFactory>(TCryptoTransformFactory factory) where TCryptoTransformFactory : class, IConfiguredTransformFactory
        {
            // Registered under IConfiguredTransformFactory, not under
            // TCryptoTransformFactory itself.
            _services.AddSingleton<IConfiguredTransformFactory>(factory);
            return this;
        }

        /// <summary>
        /// DeviceEncryptorFactory takes an IKeyStreamFactory and falls back to
        /// KeyStreamFactory.Default when given null.
        /// </summary>
        public DeviceEncryptionConfigurationBuilder SetKeyStreamFactory<TKeyStreamFactory>(TKeyStreamFactory factory) where TKeyStreamFactory : class, IKeyStreamFactory
        {
            _services.AddSingleton<IKeyStreamFactory>(factory);
            return this;
        }
    }
}
