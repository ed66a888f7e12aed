/*
 * Extension methods that register the library's cryptography services in Microsoft dependency
 * injection. Methods using TryAdd leave an existing registration of the service type in place,
 * while those using AddSingleton append one, and a single resolve returns the last appended. That
 * difference sets the order rules: a key provider registered before
 * ConfigureDefaultDeviceEncryption survives it, but UseBase64TransformFactory, being an append,
 * wins over an earlier transform factory registration.
 */
using SyveVik.Devices.Cryptography.AlgProviders;
using SyveVik.Devices.Cryptography.Device.KeyProviders;
using SyveVik.Devices.Cryptography.Device.Transform;
using SyveVik.Devices.Cryptography.Device;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.Cryptography.KeyStream;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection.Extensions;
using Microsoft.Extensions.ObjectPool;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.Extensions
{
    public static class ServiceCollectionExtensions
    {
        /// <summary>
        /// The ObjectPoolProvider is added only if none exists; the callback is bound through the
        /// options pattern for AesAlgorithmPoolingOptions.
        /// </summary>
        public static IServiceCollection AddCryptoObjectPooling(this IServiceCollection collection, System.Action<AesAlgorithmPoolingOptions> poolingOptions)
        {
            collection.TryAddSingleton<ObjectPoolProvider, DefaultObjectPoolProvider>();
            collection.AddSingleton<AesAlgorithmPooledObjectPolicy>().AddSingleton<ObjectPool<Aes>, AesPool>().Configure(poolingOptions);
            return collection;
        }

        /// <summary>
        /// TryAdd keeps whichever private key provider was registered first.
        /// </summary>
        public static IServiceCollection UsePrivateKeyProvider<TKeyProvider>(this IServiceCollection collection) where TKeyProvider : class, IAesPrivateKeyProvider
        {
            collection.TryAddSingleton<IAesPrivateKeyProvider, TKeyProvider>();
            return collection;
        }

        public static IServiceCollection UsePrivateKeyProvider<TKeyProvider>(this IServiceCollection collection, TKeyProvider instance) where TKeyProvider : class, IAesPrivateKeyProvider
        {
            collection.TryAddSingleton<IAesPrivateKeyProvider>(instance);
            return collection;
        }

        public static IServiceCollection AddKeyStreamFactory(this IServiceCollection collection)
        {
            // Registered under the concrete KeyStreamFactory type, not under IKeyStreamFactory.
            return collection.AddSingleton<KeyStreamFactory>();
        }


        public static IServiceCollection ConfigureDeviceEncryption(this IServiceCollection services, System.Action<DeviceEncryptionConfigurationBuilder> configure)
        {
            // The builder writes straight into services, so its registrations follow AddSingleton
            // append semantics.
            configure(new DeviceEncryptionConfigurationBuilder(services));
            return services;
        }

        public static IServiceCollection ConfigureNullDeviceEncryption(this IServiceCollection services)
        {
            // Appended, so a later ConfigureDefaultDeviceEncryption call would take precedence for
            // IDeviceEncryptorFactory.
            return services.AddSingleton<IDeviceEncryptorFactory, NullDeviceEncryptorFactory>();
        }

        public static IServiceCollection ConfigureDefaultDeviceEncryption(this IServiceCollection services)
        {
            // The default key provider is added only when no IEncodedKeyProvider is registered
            // yet.
            return services
                .AddSingleton<IDeviceEncryptorFactory, DeviceEncryptorFactory>()
                .UseBase64TransformFactory()
                .UseDefaultEncodedKeyProvider();
        }

        public static IServiceCollection UseBase64TransformFactory(this IServiceCollection collection)
        {
            return collection.AddSingleton<IConfiguredTransformFactory, DefaultConfiguredTransformFactory>();
        }

        public static IServiceCollection UseTransformFactory<TFactory>(this IServiceCollection collection) where TFactory : class, IConfiguredTransformFactory
        {
            // Unlike UseBase64TransformFactory, this is skipped when a transform factory is
            // already registered.
            collection.TryAddSingleton<IConfiguredTransformFactory, TFactory>();
            return collection;
        }


        public static IServiceCollection UseEncodedKeyProvider<TKeyProvider>(this IServiceCollection collection) where TKeyProvider : class, IEncodedKeyProvider
        {
            // Transient: each resolve creates a new provider instance.
            collection.TryAddTransient<IEncodedKeyProvider, TKeyProvider>();
            return collection;
        }

        public static IServiceCollection UseEncodedKeyProvider<TKeyProvider>(this IServiceCollection collection, TKeyProvider instance) where TKeyProvider : class, IEncodedKeyProvider
        {
            collection.TryAddSingleton<IEncodedKeyProvider>(instance);
            return collection;
        }

        public static IServiceCollection UseDefaultEncodedKeyProvider(this IServiceCollection collection)
        {
            // Registers the shared lazily created instance, so every resolve sees the same
            // provider.
            collection.TryAddSingleton<IEncodedKeyProvider>(DefaultBase64EncodedKeyProvider.Default);
            return collection;
        }

    }
}
