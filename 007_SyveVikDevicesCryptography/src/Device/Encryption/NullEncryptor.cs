using System;
using System.Collections.Generic;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    /// <summary>
    /// A no-op encryptor - does absolutely nothing.  Useful for debugging maybe
    /// </summary>
    public class NullEncryptor : IDeviceEncryptor
    {
        /// <inheritdoc />
        public void Dispose() 
        {
            
        }

        /// <inheritdoc />
        public string DeviceId { get => "N/A"; }

        /// <inheritdoc />
        public void Encrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest)
        {
            // Equal spans mean the same memory and length, so the data is already in place and the
            // copy is skipped.
            if (source == dest) return;

            // The counter is ignored; this throws if dest is shorter than source.
            source.CopyTo(dest);
        }

        /// <inheritdoc />
        public void Decrypt(Span<byte> counter, ReadOnlySpan<byte> source, Span<byte> dest)
        { 
            if (source == dest) return;

            // The same pass-through as Encrypt, so ciphertext and plaintext are identical.
            source.CopyTo(dest);
        }
    }
}
