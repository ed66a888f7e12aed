/*
 * Abstract base for transform factories, offering a shared Default built on
 * DefaultBase64EncodedKeyProvider.Default and a helper that wraps any key provider in
 * DefaultConfiguredTransformFactory.
 */
using System;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography.Device.KeyProviders;

namespace SyveVik.Devices.Cryptography.Device.Transform
{
    public abstract class ConfiguredTransformFactory : IConfiguredTransformFactory
    {
        public static DefaultConfiguredTransformFactory Default { get; } = new DefaultConfiguredTransformFactory(DefaultBase64EncodedKeyProvider.Default);

        public static DefaultConfiguredTransformFactory CreateFromKeyProvider(IEncodedKeyProvider keyProvider)
        {
            // Rejects null at once rather than at the first CreateTransformAsync call.
            if (keyProvider == null)
                throw new ArgumentNullException("IEncodedKeyProvider");
            return new DefaultConfiguredTransformFactory(keyProvider);
        }

        public abstract Task<IConfiguredTransform> CreateTransformAsync(string deviceId);
    }
}
