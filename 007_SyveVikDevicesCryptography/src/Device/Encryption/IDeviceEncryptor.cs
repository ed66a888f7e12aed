using System;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    /// <summary>
    /// An encryptor that can encrypt and decrypt messages based on the AES encryption standard
    /// </summary>
    public interface IDeviceEncryptor : IDisposable
    {
        /// <summary>
        /// Device ID being encrypted
        /// </summary>
        string DeviceId { get; }
        
        /// <summary>
        /// Encrypts a message using the standard AES encryption algorithm
        /// </summary>
        void Encrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest);
        
        /// <summary>
        /// Decrypts a message that was crypted using the standard AES encryption algorithm
        /// </summary>
        void Decrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest);
    }
}
