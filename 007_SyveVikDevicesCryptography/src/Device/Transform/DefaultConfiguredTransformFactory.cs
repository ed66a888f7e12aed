/*
 * Turns a device's base64 key into an AES-128 encryptor for counter-mode use. CreateTransformAsync
 * fetches the key from the provider, decodes it, and requires exactly 16 bytes; the returned
 * ConfiguredTransform owns the encryptor and disposes it.
 */
using System;
using static System.Convert;
using System.Security.Cryptography;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography.Device.KeyProviders;

namespace SyveVik.Devices.Cryptography.Device.Transform
{
    public class DefaultConfiguredTransformFactory : ConfiguredTransformFactory
    {
        private readonly IEncodedKeyProvider _keyProvider;

        public DefaultConfiguredTransformFactory(IEncodedKeyProvider keyProvider)
        {
            _keyProvider = keyProvider;
        }

        public override async Task<IConfiguredTransform> CreateTransformAsync(string deviceId)
        {
            var encodedKey = await _keyProvider.GetPrivateKeyByDeviceIdAsync(deviceId);
            var key = FromBase64String(encodedKey);
            if (key.Length != 16)
                throw new ArgumentException("Key must be 16 bytes in length");
            using RijndaelManaged managed = new RijndaelManaged();
            {
                // ECB without padding makes the encryptor a bare block cipher, one 16-byte counter
                // block in and one keystream block out, and no IV is needed, hence null.
                managed.Mode = CipherMode.ECB;
                managed.Padding = PaddingMode.None;
                managed.KeySize = 128;
                managed.BlockSize = 128;
                var transform = managed.CreateEncryptor(key, null);
                return new ConfiguredTransform(deviceId, transform);
            }
        }
    }

    /// <summary>
    /// Pairs a device id with its encryptor; DeviceEncryptor.Dispose reaches Dispose here.
    /// </summary>
    internal class ConfiguredTransform : IConfiguredTransform, IDisposable
    {
        public string DeviceId { get; }
        public ICryptoTransform Transform { get; }

        public void Dispose()
        {
            Transform.Dispose();
        }

        public ConfiguredTransform(string deviceId, ICryptoTransform transform)
        {
            DeviceId = deviceId;
            Transform = transform;
        }
    }
}
