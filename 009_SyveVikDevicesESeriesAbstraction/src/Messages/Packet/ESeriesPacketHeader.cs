/*
 * Reads and writes the fixed packet header: a little-endian 2-byte length, then idLength bytes of
 * device id, then a little-endian 4-byte counter. That is idLength + 6 bytes in all, or 15 with
 * the default id length of 9. Both methods return that byte count, or -1 when the span is too
 * short.
 */
using System;
using System.Buffers.Binary;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet
{
    public struct ESeriesPacketHeader
    {
        public ushort Length { get; set; }
        
        public ReadOnlyMemory<byte> DeviceId { get; set; }
        
        public uint AesCtr { get; set; }

        public static int TryReadPacketHeader(in ReadOnlySpan<byte> span, out ESeriesPacketHeader header, int idLength = 9)
        {
            var headerLength = idLength + 6;

            header = default;

            if (span.Length < headerLength)
                return -1;

            header.Length = BinaryPrimitives.ReadUInt16LittleEndian(span);

            var idBytes = new byte[idLength];
            // The id is copied into a new array, so the header stays valid after the source buffer
            // is reused or returned.
            span.Slice(2, idLength).CopyTo(idBytes);
            header.DeviceId = new ReadOnlyMemory<byte>(idBytes);
            
            header.AesCtr = BinaryPrimitives.ReadUInt32LittleEndian(span.Slice(2 + idLength));

            return headerLength;
        }

        public static int TryWritePacketHeader(in Span<byte> buffer, ref ESeriesPacketHeader header, int idLength = 9)
        {
            var headerLength = idLength + 6;
            if (buffer.Length < headerLength)
                return -1;

            BinaryPrimitives.WriteUInt16LittleEndian(buffer, header.Length);
            // A DeviceId shorter than idLength leaves the rest of its slot unchanged; a longer one
            // makes CopyTo throw ArgumentException.
            header.DeviceId.Span.CopyTo(buffer.Slice(2, idLength));
            BinaryPrimitives.WriteUInt32LittleEndian(buffer.Slice(2 + idLength), header.AesCtr);
            
            return headerLength;
        }
    }
}
