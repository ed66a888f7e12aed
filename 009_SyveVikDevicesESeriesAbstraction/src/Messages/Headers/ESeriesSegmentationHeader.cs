using System;
using System.Buffers.Binary;
using System.Runtime.InteropServices;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// Wire form of the segmentation header that follows a segmented V2 header, 5 bytes (layout
    /// decided for this library): token, segment number, total segments (one byte each), segment
    /// length (2, little-endian). Its size is the size of this struct.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SegmentationHeader
    {
        /// <summary>
        /// Token shared by the segments of one message.
        /// </summary>
        public byte Token;

        /// <summary>
        /// Index of this segment, from 0.
        /// </summary>
        public byte SegmentNumber;

        /// <summary>
        /// Number of segments of the message.
        /// </summary>
        public byte TotalSegments;

        /// <summary>
        /// Length of every segment but the last.
        /// </summary>
        public ushort SegmentLength;
    }

    /// <summary>
    /// The segmentation header of one received segment (see <see cref="SegmentationHeader"/>).
    /// </summary>
    public class ESeriesSegmentationHeader
    {
        /// <summary>
        /// Token shared by the segments of one message.
        /// </summary>
        public byte Token { get; set; }

        /// <summary>
        /// Index of this segment, from 0.
        /// </summary>
        public byte SegmentNumber { get; set; }

        /// <summary>
        /// Number of segments of the message.
        /// </summary>
        public byte TotalSegments { get; set; }

        /// <summary>
        /// Length of every segment but the last.
        /// </summary>
        public ushort SegmentLength { get; set; }

        /// <summary>
        /// Reads the header from the start of <paramref name="buffer"/>.
        /// </summary>
        public void Read(ReadOnlySpan<byte> buffer)
        {
            Token = buffer[0];
            SegmentNumber = buffer[1];
            TotalSegments = buffer[2];
            SegmentLength = BinaryPrimitives.ReadUInt16LittleEndian(buffer.Slice(3));
        }
    }
}
