/*
 * Writes the packet header and encrypted body on the sending side, in the layout the header reader
 * parses. WriteFrame fills in the length and the next downstream counter, then calls the four
 * write steps in a fixed order: length, id, counter, body. The id step resets the shared counter
 * block and the counter step completes it, so both must run before the body is encrypted with that
 * block. The block is reused across packets.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using SyveVik.Devices.Utility.Binary;

namespace SyveVik.Devices.ESeries.Messaging.Processing.Packet
{
    public partial class ESeriesPacketFramer
    {
        public class ESeriesPacketHeaderFrameWriter : ESeriesPacketHeaderFrameWriterBase
        {
            /// <summary>
            /// Holds the downstream counter for the next packet; only WriteFrame advances it, and
            /// in the default unchecked context the addition wraps past uint.MaxValue.
            /// </summary>
            private uint _downstreamAesCounter;

            public ESeriesPacketHeaderFrameWriter(IOptions<PacketFramingOptions> options)
                : base(options)
            {
                // Starts at a value from 0 to 32766 taken from the timestamp; the other
                // constructor leaves it at 0.
                _downstreamAesCounter = (uint)(Stopwatch.GetTimestamp() % 32767);
            }

            public ESeriesPacketHeaderFrameWriter(PacketFramingOptions options)
                : base(options)
            {
                
            }

            /// <summary>
            /// Counter block of the packet being written: device id bytes, then the counter
            /// big-endian at offset 12, as the reader's PopulateCounterSpan builds it.
            /// </summary>
            private readonly byte[] _counterBlock = new byte[16];

            /// <summary>
            /// Writes the packet with the next downstream counter. The counter then moves on by the
            /// number of 16-byte blocks the body used, so no keystream block is used twice.
            /// </summary>
            public override int WriteFrame(
                (ESeriesPacketHeader, ReadOnlyMemory<byte>) element,
                IBufferWriter<byte> writer)
            {
                var (header, payload) = element;
                header.Length = (ushort)payload.Length;
                header.AesCtr = _downstreamAesCounter;
                // Example: a 33-byte payload uses (33 + 15) / 16 = 3 blocks, so a packet sent at
                // counter 100 leaves it at 103.
                _downstreamAesCounter += (uint)((payload.Length + 15) / 16);

                // The operands of + are evaluated left to right, which keeps the wire order and
                // fills the counter block before WriteEncryptedBody reads it.
                return WritePacketLength(ref header, writer, out _)
                       + WriteDeviceId(ref header, writer)
                       + WriteAesCounter(ref header, writer)
                       + WriteEncryptedBody(ref payload, writer);
            }

            public override int WritePacketLength(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer,
                out Span<byte> payloadSlice)
            {
                // The out slice is the 2-byte length field just written.
                payloadSlice = writer.GetSpan(2).Slice(0, 2);
                BinaryPrimitives.WriteUInt16LittleEndian(payloadSlice, message.Length);
                writer.Advance(2);
                return 2;
            }

            /// <summary>
            /// The id must be exactly DeviceIdLength bytes.
            /// </summary>
            public override int WriteDeviceId(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer)
            {
                var idLength = _options.DeviceIdLength;
                if (message.DeviceId.Length != idLength)
                    throw new ArgumentException("Device id length does not match the options", nameof(message));

                message.DeviceId.Span.CopyTo(writer.GetSpan(idLength));
                writer.Advance(idLength);

                Array.Clear(_counterBlock, 0, 16);
                // With the default 9-byte id, bytes 9 to 11 stay zero from the clear above; an id
                // longer than 12 bytes is cut so the counter fits at offset 12.
                message.DeviceId.Span.Slice(0, Math.Min(idLength, 12)).CopyTo(_counterBlock);
                // GetEncryptor receives the id here, before WriteEncryptedBody calls Encryptor.
                GetEncryptor(message.DeviceId);
                return idLength;
            }

            /// <summary>
            /// Little-endian on the wire, big-endian in the counter block.
            /// </summary>
            public override int WriteAesCounter(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer)
            {
                BinaryPrimitives.WriteUInt32LittleEndian(writer.GetSpan(4), message.AesCtr);
                writer.Advance(4);
                BinaryPrimitives.WriteUInt32BigEndian(new Span<byte>(_counterBlock, 12, 4), message.AesCtr);
                return 4;
            }

            public override int WriteEncryptedBody(ref ReadOnlyMemory<byte> payload, in IBufferWriter<byte> writer)
            {
                // The body is written straight into the writer's span and takes exactly
                // payload.Length bytes, matching the length field.
                var dest = writer.GetSpan(payload.Length).Slice(0, payload.Length);
                Encryptor.Encrypt(_counterBlock, payload.Span, dest);
                writer.Advance(payload.Length);
                return payload.Length;
            }
        }
    }
}
