using System;
using System.Buffers;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.KeyStream
{
    /// <summary>
    /// A KeyStream generator that takes a spec for KeyStreams, should return a stream of ~16 bytes for use in calculating bitwise XOR keys
    /// </summary>
    public interface IKeyStreamFactory
    {
        /// <summary>
        /// Creates a KeyStream given a seed value and the number of elements to produce
        /// </summary>
        IMemoryOwner<byte> CreateKeyStream(ICryptoTransform transform, Span<byte> seed, int requiredLength);
    }
}
