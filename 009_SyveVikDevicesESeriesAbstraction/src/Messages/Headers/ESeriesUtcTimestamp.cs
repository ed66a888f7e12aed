using System;
using System.Buffers.Binary;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// The 6-byte device timestamp of a V1 frame: milliseconds as a 48-bit little-endian number.
    /// </summary>
    public struct ESeriesUtcTimestamp
    {
        /// <summary>
        /// Size of the timestamp on the wire.
        /// </summary>
        public const int Size = 6;

        /// <summary>
        /// Milliseconds; only the low 48 bits are written.
        /// </summary>
        public ulong UtcMs { get; set; }

        /// <summary>
        /// Writes the 6 bytes at the start of <paramref name="destination"/>.
        /// </summary>
        public void CopyTo(Span<byte> destination)
        {
            Span<byte> value = stackalloc byte[8];
            BinaryPrimitives.WriteUInt64LittleEndian(value, UtcMs);
            value.Slice(0, Size).CopyTo(destination);
        }

        /// <summary>
        /// Reads the 6 bytes at the start of <paramref name="source"/>.
        /// </summary>
        public static ESeriesUtcTimestamp Read(ReadOnlySpan<byte> source)
        {
            Span<byte> value = stackalloc byte[8];
            source.Slice(0, Size).CopyTo(value);
            return new ESeriesUtcTimestamp { UtcMs = BinaryPrimitives.ReadUInt64LittleEndian(value) };
        }
    }
}
