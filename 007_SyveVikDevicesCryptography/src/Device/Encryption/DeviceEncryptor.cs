/*
 * Encrypts and decrypts device payloads by XORing them with a counter-mode keystream built from
 * the device's configured transform. Each call asks the key stream factory for a keystream as long
 * as the source, applies it, and disposes it afterwards. Disposing the encryptor disposes the
 * transform it owns.
 */
using System;
using System.Buffers;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Device.Transform;
using SyveVik.Devices.Cryptography.Util;
using SyveVik.Devices.Cryptography.KeyStream;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    public class DeviceEncryptor : IDeviceEncryptor, IDisposable
    {
        public string DeviceId => _transform.DeviceId;

        private readonly IConfiguredTransform _transform;
        private readonly IKeyStreamFactory _keyStreamFactory;

        public DeviceEncryptor(IConfiguredTransform transform, IKeyStreamFactory keyStreamFactory)
        {
            _transform = transform;
            _keyStreamFactory = keyStreamFactory;
        }

        public void Dispose()
        {
            _transform.Dispose();
        }

        public void Encrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest)
        {
            using IMemoryOwner<byte> memory = _keyStreamFactory.CreateKeyStream(_transform.Transform, counter, source.Length);
            Util.Encryption.ApplyKeyStream(memory.Memory.Span, source, dest);
        }

        /// <summary>
        /// Identical to Encrypt: XOR with the same keystream for the same counter restores the
        /// plaintext.
        /// </summary>
        public void Decrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest)
        {
            using IMemoryOwner<byte> memory = _keyStreamFactory.CreateKeyStream(_transform.Transform, counter, source.Length);
            Util.Encryption.ApplyKeyStream(memory.Memory.Span, source, dest);
        }
    }
}
