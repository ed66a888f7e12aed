using System;
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Util
{
    /// <summary>
    /// Helpers for byte sequences.
    /// </summary>
    public static class ReadOnlySequenceUtil
    {
        /// <summary>
        /// The bytes of <paramref name="sequence"/> as one span: the first segment itself when
        /// there is only one, else a copy.
        /// </summary>
        public static ReadOnlySpan<byte> ToSpan(this ReadOnlySequence<byte> sequence) =>
            sequence.IsSingleSegment ? sequence.FirstSpan : sequence.ToArray();
    }
}
