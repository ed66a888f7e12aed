/*
 * Presents a ReadOnlySequence<byte> as one contiguous ReadOnlyMemory, copying multi-segment
 * sequences into memory rented from the shared pool.
 */
using System;
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Extensions
{
    public static class ReadOnlySequenceExtensions
    {
        /// <summary>
        /// True means memory views the first segment and owner is untouched; false means memory
        /// views a rented copy whose owner the caller must dispose. The length must fit in an int.
        /// </summary>
        public static bool TryGetSingleSegment(this in ReadOnlySequence<byte> sequence, out ReadOnlyMemory<byte> memory, ref IMemoryOwner<byte> owner)
        {
            if (sequence.IsSingleSegment)
            {
                memory = sequence.First;
                return true;
            }
            else
            {
                owner = MemoryPool<byte>.Shared.Rent((int) sequence.Length);
                var mem = owner.Memory;
                foreach (var m in sequence)
                {
                    m.CopyTo(mem);
                    mem = mem.Slice(m.Length);
                }
                
                // Rent may return more than requested, so the result is sliced to the exact
                // sequence length.
                memory = owner.Memory.Slice(0, (int) sequence.Length);
                return false;
            }
        }
    }
}
