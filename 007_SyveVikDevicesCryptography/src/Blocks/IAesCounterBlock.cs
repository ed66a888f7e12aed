using System;

namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// Provides aes counter blocks, which seed a nibble-level encryption cycle
    /// </summary>
    public interface IAesCounterBlock : IDisposable
    {
        /// <summary>
        /// Size of a single counter block - should never be less then 16 bytes
        /// </summary>
        int BlockSize { get; }

        /// <summary>
        /// Fills the destination with the counter block for the specified block number
        /// </summary>
        void FillWithBlock(int blockNumber, Span<byte> destination);
    }
}
