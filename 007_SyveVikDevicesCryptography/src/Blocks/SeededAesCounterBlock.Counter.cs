using System;
using System.Buffers.Binary;

namespace SyveVik.Devices.Cryptography.Blocks
{
    /// <summary>
    /// Block n is the seed with its last four bytes replaced by the big-endian counter
    /// (initial value + n), the initial value being the seed's own last four bytes read big-endian
    /// (the layout the packet reader's PopulateCounterSpan writes: device id, then the counter at
    /// offset 12). Bytes 0-11 stay as seeded.
    /// </summary>
    public unsafe partial struct SeededAesCounterBlock
    {
        /// <summary>
        /// Copies the first 16 bytes of the seed into the block.
        /// </summary>
        /// <param name="seed">The initial counter block, at least 16 bytes</param>
        public SeededAesCounterBlock(ReadOnlySpan<byte> seed)
        {
            if (seed.Length < 16) throw new ArgumentOutOfRangeException(nameof(seed));
            fixed (byte* s = _seed)
            {
                seed.Slice(0, 16).CopyTo(new Span<byte>(s, 16));
            }
            _initialValue = BinaryPrimitives.ReadUInt32BigEndian(seed.Slice(12, 4));
        }

        /// <inheritdoc />
        public void FillWithBlock(int blockNumber, Span<byte> destination)
        {
            fixed (byte* s = _seed)
            {
                new ReadOnlySpan<byte>(s, 12).CopyTo(destination);
            }
            // The counter wraps at 2^32, as a 32-bit counter does.
            BinaryPrimitives.WriteUInt32BigEndian(destination.Slice(12, 4), unchecked(_initialValue + (uint)blockNumber));
        }
    }
}
