using System;

namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// Counter block that will continuously return the same seed.
    /// You probably don't ever want to use this.  It doesn't really make sense to not use a counter during CTR AES encryption
    /// </summary>
    public class ConstantAesCounterBlock : IAesCounterBlock
    {
        private readonly byte[] _seed;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="seed">The actual seed block</param>
        public ConstantAesCounterBlock(byte[] seed)
        {
            // The array is kept by reference, so later changes to the caller's array change every
            // block.
            _seed = seed; 
        }

        /// <inheritdoc />
        public int BlockSize { get; } = 16;

        /// <inheritdoc />
        public void Dispose()
        {
        }

        /// <inheritdoc />
        public void FillWithBlock(int blockNumber, Span<byte> destination)
        {
            // The block number is ignored, so every block is identical; this throws if destination
            // is shorter than the seed.
            _seed.CopyTo(destination);
        }
    }
}
