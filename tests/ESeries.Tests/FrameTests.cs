/*
 * Round-trips routed messages through the V1 and V2 binary frame formats and checks what the
 * readers do with damaged, segmented, truncated or foreign input. Most tests build one three-entry
 * map body, write it with the Frames helper and read it back with a fresh reader, which yields
 * either a message or the read exception. The segmentation tests assemble V2 frames by hand, a V2
 * header followed by five segmentation bytes and a slice of payload, so that arrival order and bad
 * segment numbers can be controlled. The remaining tests pin the FCS-16 routine and check that the
 * serializer visitor and the frame writer produce the same body bytes.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messaging.Processing;
using SyveVik.Devices.ESeries.Messages.Default.Composite;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing;
using SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.Processing.Validation.CRC;
using SyveVik.Devices.Utility.Pipelines.Framing;
using SyveVik.Devices.Utility.Pipelines.Parsing;

namespace ESeries.Tests
{
    public class FrameTests
    {
        /// <summary>
        /// Mixes a string, a 16-bit value and a byte array, so one round trip covers several value
        /// encodings.
        /// </summary>
        private static ESeriesTypedMessage Body() => Frames.MapArray(
            Frames.Map(MessageMapKey.Version, MessageValueType.String, new ESeriesString("1.2.3")),
            Frames.Map(MessageMapKey.ManagerNetworkId, MessageValueType.Uint16, new ESeriesUInt16(1234)),
            Frames.Map(MessageMapKey.ManagerJoinKey, MessageValueType.Array, new ESeriesArray(MessageValueType.Uint8, new ESeriesUInt8(10), new ESeriesUInt8(255))));

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Factory_message_written_as_a_frame_reads_back_equal(int version)
        {
            var frame = Frames.Write(Frames.Command(version, Body()), version);

            var read = Frames.Read(Frames.Reader(version), frame, out var ex);
            Assert.Null(ex);
            // Resolution runs before the Assert.Same checks below, which compare header fields to
            // the shared enumeration instances.
            EnumerationResolver.ResolveNumerals(Frames.Enums, read);

            Assert.Equal(version == 1 ? typeof(ESeriesRoutedMessageV1) : typeof(ESeriesRoutedMessageV2), read.GetType());
            Assert.Same(MessageType.Command, read.MessageHeader.MessageType);
            Assert.Same(Class.Middleware.GnssManager, read.MessageHeader.Class);
            Assert.Same(Component.Hatch, read.MessageHeader.Component);
            Assert.Equal(1_700_000_000_123UL, read.DeviceTimestamp);
            Assert.True(read.BodyIs(out ESeriesArray body));
            Assert.True(ESeriesMapArray.TryParseArray(body, out var maps));
            Assert.Equal("1.2.3", ((ESeriesString)maps[MessageMapKey.Version]).Value);
            // Written again, the read message gives the same bytes: every header field, the
            // timestamp and the body came back.
            Assert.Equal(frame, Frames.Write(read, version));
        }

        [Fact]
        public void V2_frame_with_one_byte_changed_fails_its_crc()
        {
            var frame = Frames.Write(Frames.Command(2, Body()), 2);
            // A V2 read records whether the CRC matched as metadata; the untouched frame reports
            // true.
            Assert.Equal(true, Frames.Read(Frames.Reader(2), frame, out _).ServerHeader.Metadata["CrcMatched"]);

            // The byte four past the start of "1.2.3" is its final '3', so the body now reads
            // "1.2.4" while the stored CRC is unchanged.
            frame[frame.AsSpan().IndexOf("1.2.3"u8) + 4] = (byte)'4';

            // A CRC mismatch does not refuse the frame: there is no exception, the message is
            // returned and only the metadata flag turns false.
            var read = Frames.Read(Frames.Reader(2), frame, out var ex);
            Assert.Null(ex);
            Assert.Equal(false, read.ServerHeader.Metadata["CrcMatched"]);

            // The PPP FCS-16 (check value 0x906E once complemented), table and bitwise alike,
            // continued from a partial run.
            Assert.Equal(0x906E, FCRC16.RunFcs("123456789"u8, doCrcTable: true, 0xFFFF) ^ 0xFFFF);
            // RunFcs returns the running register without the final complement, so its result can
            // seed the next chunk; here the bitwise path continues a table run over "12345" and
            // must reach the same value as one table run over all nine bytes.
            Assert.Equal(FCRC16.RunFcs("123456789"u8, doCrcTable: true, 0xFFFF), FCRC16.RunFcs("6789"u8, doCrcTable: false, FCRC16.RunFcs("12345"u8, doCrcTable: true, 0xFFFF)));
        }

        [Fact]
        public void Segmented_v2_message_is_put_back_together()
        {
            var bodyWriter = new ArrayBufferWriter<byte>();
            // WriteFrame returns the count of bytes written, which Advance then commits to the
            // buffer writer.
            bodyWriter.Advance(new ESeriesMessageBufferWriter().WriteFrame(Body(), bodyWriter));
            var body = bodyWriter.WrittenSpan.ToArray();
            // A segmented payload is the typed body followed by its CRC-16.
            var payload = body.Concat(new byte[2]).ToArray();
            const int segmentLength = 8;
            // Rounds up to whole segments: a 21-byte payload gives (21 + 7) / 8 = 3 segments, the
            // last one 5 bytes long.
            var total = (payload.Length + segmentLength - 1) / segmentLength;

            // PayloadLength carries the full reassembled length, not one segment's; the same
            // header is written into every frame.
            var header = new ESeriesMessageHeaderV2 { Flags = MessageFlags.Segmented | MessageFlags.Upstream, MessageType = MessageType.Response, PayloadLength = (ushort)payload.Length };
            // One reader instance receives all the segments, so it is the reader that keeps the
            // partial payload between calls.
            var reader = Frames.Reader(2);
            IESeriesRoutedMessage read = null;
            // Last segment first: the offsets, not the order of arrival, put the payload together.
            for (var i = total - 1; i >= 0; i--)
            {
                var part = payload.Skip(i * segmentLength).Take(segmentLength).ToArray();
                var frame = new byte[ESeriesMessageHeaderV2.Size + 5 + part.Length];
                var span = frame.AsSpan();
                header.Write(ref span);
                // Bytes 22 and 23 hold the segment index and count, bytes 24 and 25 the declared
                // segment length in little-endian order, and the slice follows at 26.
                frame[21] = 7;
                frame[22] = (byte)i;
                frame[23] = (byte)total;
                BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(24), segmentLength);
                part.CopyTo(frame, 26);

                read = Frames.Read(reader, frame, out var ex);
                // Every segment but the last to arrive, here index 0, is consumed without
                // producing a message and reported as PartialMessageConsumedException.
                if (i > 0)
                {
                    Assert.Null(read);
                    Assert.IsType<PartialMessageConsumedException>(ex);
                }
            }

            Assert.NotNull(read);
            Assert.Equal(true, read.ServerHeader.Metadata["Segmented"]);
            // The segment count is kept as a byte in metadata, so the expected value is cast to
            // byte for the boxed comparison.
            Assert.Equal((byte)total, read.ServerHeader.Metadata["Segments"]);
            var rewritten = new ArrayBufferWriter<byte>();
            // Rewriting the reassembled body and comparing it with the original bytes shows every
            // slice landed at its offset.
            rewritten.Advance(new ESeriesMessageBufferWriter().WriteFrame(read.TypedMessage, rewritten));
            Assert.Equal(body, rewritten.WrittenSpan.ToArray());
        }

        [Fact]
        public void Segment_frame_with_a_bad_segmentation_header_or_short_bytes_is_refused()
        {
            var header = new ESeriesMessageHeaderV2 { Flags = MessageFlags.Segmented, MessageType = MessageType.Response, PayloadLength = 20 };
            var frame = new byte[ESeriesMessageHeaderV2.Size + 5 + 4];
            var span = frame.AsSpan();
            header.Write(ref span);
            frame[21] = 7;
            frame[22] = 2; // segment 2 of 2
            frame[23] = 2;
            BinaryPrimitives.WriteUInt16LittleEndian(frame.AsSpan(24), 8);
            IESeriesRoutedMessage message = null;

            // Indexes run from 0, so index 2 with a count of 2 is out of range and the frame is
            // refused as badly formatted.
            Assert.False(Frames.Reader(2).ReadFrame(new ReadOnlySequence<byte>(frame), out _, out _, ref message, out var ex));
            Assert.IsType<InvalidMessageFormatException>(ex);
            // Segment 0 of 2 declares 8 bytes; 4 are here.
            frame[22] = 0;
            // With a valid index the same frame now reaches the length check and fails with a size
            // error instead.
            Assert.False(Frames.Reader(2).ReadFrame(new ReadOnlySequence<byte>(frame), out _, out _, ref message, out ex));
            Assert.IsType<FrameBufferSizeOutOfRangeException>(ex);
        }

        /// <summary>
        /// Declines every body and consumes nothing, so the frame readers' handling of a parser
        /// refusal can be tested apart from real parsing.
        /// </summary>
        private class RefusingParser : IParser<ESeriesTypedMessage>
        {
            public bool TryParse(in ReadOnlySpan<byte> buffer, ref ESeriesTypedMessage element, out int used)
            {
                used = 0;
                return false;
            }
        }

        [Theory]
        [InlineData(1)]
        [InlineData(2)]
        public void Frame_whose_body_the_parser_refuses_is_refused(int version)
        {
            var frame = Frames.Write(Frames.Command(version, Body()), version);
            var options = new RoutedMessageFrameReaderOptions { MessageParser = new RefusingParser(), MessageResolver = Frames.Resolver };
            // Both readers take the same options; the resolver is still supplied, so only the
            // parser differs from a normal read.
            var reader = version == 2 ? (IFrameReader<IESeriesRoutedMessage>)new ESeriesRoutedMessageReaderV2(options) : new ESeriesRoutedMessageReaderV1(options);

            Assert.Null(Frames.Read(reader, frame, out var ex));
            // A refused body is reported as a format error, not as a wait for more bytes.
            Assert.IsType<InvalidMessageFormatException>(ex);
        }

        [Fact]
        public void Serializer_visitor_writes_the_body_as_the_frame_writer_does()
        {
            var body = Body();
            var expected = new ArrayBufferWriter<byte>();
            expected.Advance(new ESeriesMessageBufferWriter().WriteFrame(body, expected));
            var stream = new System.IO.MemoryStream();

            // The visitor writes to a Stream rather than a buffer writer, and its bytes must equal
            // those of WriteFrame for the same body.
            new MessageSerializerVisitor().Serialize(body, stream);

            Assert.Equal(expected.WrittenSpan.ToArray(), stream.ToArray());
        }

        [Fact]
        public void Short_or_foreign_frames_are_refused()
        {
            var v1 = Frames.Write(Frames.Command(1, Body()), 1);

            // Dropping the last three bytes leaves a frame shorter than it declares, reported as a
            // size error.
            Assert.Null(Frames.Read(Frames.Reader(1), v1.Take(v1.Length - 3).ToArray(), out var ex));
            Assert.IsType<FrameBufferSizeOutOfRangeException>(ex);
            // Ten zero bytes of padding keep the length from being the problem, so the V2 reader
            // must reject the V1 bytes as a format error.
            Assert.Null(Frames.Read(Frames.Reader(2), v1.Concat(new byte[10]).ToArray(), out ex));
            Assert.IsType<InvalidMessageFormatException>(ex);
            // A body that ends inside a value does not parse.
            Assert.Throws<FrameBufferSizeOutOfRangeException>(() =>
            {
                ESeriesTypedMessage element = null;
                // Unlike the frame readers, which hand the error back through an out value, the
                // body reader throws the size error.
                new ESeriesMessageBufferReader(Frames.Resolver).TryParse(v1.AsSpan(17, 8), ref element, out _);
            });
        }
    }
}
