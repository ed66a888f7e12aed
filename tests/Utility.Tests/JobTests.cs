/*
 * Exercises one job per library area through public calls. The first is a request and reply over a
 * loopback TCP socket, passing through DuplexPipeStream, a four-byte framed transport and
 * ChannelSubscriber. The others are composed validation specifications, hex parsing with byte
 * reversal and bit masking, and T-series pack and unpack plus an IPAddress JSON converter. The
 * transport test wires things in a fixed order: start the connection, install it as the
 * transport's context, start the pumps, attach a subscriber, then release the pumps.
 */
using System;
using System.Buffers;
using System.Collections;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using SyveVik.Devices.Serialization;
using SyveVik.Devices.Serialization.JsonConverters;
using SyveVik.Devices.TSeries;
using SyveVik.Devices.Utility.Extensions;
using SyveVik.Devices.Utility.Helpers;
using SyveVik.Devices.Utility.Misc;
using SyveVik.Devices.Utility.Pipelines;
using SyveVik.Devices.Utility.Pipelines.Channels;
using SyveVik.Devices.Utility.Pipelines.Framing;
using SyveVik.Devices.Utility.Pipelines.Processing;
using SyveVik.Devices.Utility.Validation;
using SyveVik.Devices.Utility.Validation.Internal;
using SyveVik.Devices.Utility.Validation.Network;
using SyveVik.Devices.Utility.Validation.Primitives;

namespace Utility.Tests
{
    /// <summary>
    /// One test per library job (pipelines, validation, utilities, T-series), through the libraries' public calls.
    /// </summary>
    public class JobTests
    {
        /// <summary>Four-byte frames, for the transport tests.</summary>
        internal sealed class FourByteReader : StaticSizeFrameReader<byte[]>
        {
            public override int FrameLength => 4;

            protected override bool ParseFrame(ReadOnlySpan<byte> span, ref byte[] element)
            {
                // ToArray copies the four bytes, so the element does not depend on the span it was
                // read from.
                element = span.Slice(0, 4).ToArray();
                return true;
            }
        }

        internal sealed class FourByteTransport : BufferedTransport<byte[]>
        {
            private readonly FourByteReader _reader = new FourByteReader();

            /// <summary>
            /// Framing is delegated to the fixed-size reader, which reports how far the buffer was
            /// consumed and examined.
            /// </summary>
            protected override bool ReadFrame(ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed,
                out SequencePosition examined, ref byte[] element, out Exception ex) =>
                _reader.ReadFrame(readableBuffer, out consumed, out examined, ref element, out ex);

            /// <summary>
            /// Frames are written as-is with no header, and the returned count equals the element
            /// length.
            /// </summary>
            protected override int WriteFrame(byte[] element, IBufferWriter<byte> writer)
            {
                writer.Write(element);
                return element.Length;
            }
        }

        [Fact]
        public async Task Pipelines_RequestResponseOverStreamTransport()
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(10));
            // Port 0 lets the system pick a free port, which is read back from LocalEndpoint. The
            // listener is stopped after its single accept.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            using var device = new TcpClient();
            await device.ConnectAsync(IPAddress.Loopback, ((IPEndPoint)listener.LocalEndpoint).Port);
            using var accepted = await listener.AcceptTcpClientAsync();
            listener.Stop();

            var connection = new DuplexPipeStream(accepted.GetStream(), "unit");
            var connectionRun = connection.RunAsync(timeout.Token);
            var transport = new FourByteTransport();
            transport.InstallContext(connection);
            var pumps = transport.RunAsync(timeout.Token);
            var subscriber = new ChannelSubscriber<byte[]>(transport);
            // The subscriber is attached before the pumps are released, which is the order this
            // test relies on.
            transport.ReleasePumps();

            // The device answers each 4-byte request with its bytes reversed.
            var deviceStream = device.GetStream();
            // The device reads exactly one request and echoes it reversed, so 1,2,3,4 comes back
            // as 4,3,2,1.
            var answer = Task.Run(async () =>
            {
                var request = new byte[4];
                await deviceStream.ReadExactlyAsync(request, timeout.Token);
                await deviceStream.WriteAsync(request.Reverse().ToArray(), timeout.Token);
            });

            var reply = await subscriber.SendRequestAsync(new byte[] { 1, 2, 3, 4 }, timeout.Token);
            await answer;

            Assert.Equal(new byte[] { 4, 3, 2, 1 }, reply);
            // One reply frame counts as exactly one received message in the channel stats.
            Assert.Equal(1, transport.Features.Get<SyveVik.Devices.Utility.Pipelines.DataFlow.IChannelStatsFeature>().TotalMessagesReceived);

            // Closing the device end ends the input, so the pumps finish and the input-complete
            // token must be cancelled.
            device.Close();
            await pumps;
            Assert.True(transport.InputChannelCompleteToken.IsCancellationRequested);
            // Abort ends the send loop, which would otherwise wait for data until the timeout.
            connection.Abort();
            await connectionRun.WaitAsync(TimeSpan.FromSeconds(5));
            connection.Dispose();

            // Waiting on an input that has ended gives up instead of spinning.
            var input = System.Threading.Channels.Channel.CreateUnbounded<byte[]>();
            // The writer side is an unused channel. The subscriber reads from input, which is
            // completed before WaitFor runs with a predicate that never matches. If WaitFor does
            // not fail with TaskCanceledException within five seconds, WaitAsync throws
            // TimeoutException and the test fails.
            var waiting = new ChannelSubscriber<byte[]>(new SyveVik.Devices.Utility.Pipelines.DataFlow.RentedChannel<byte[]>(
                System.Threading.Channels.Channel.CreateUnbounded<byte[]>().Writer, input, 1));
            input.Writer.Complete();
            await Assert.ThrowsAsync<TaskCanceledException>(() =>
                Task.Run(() => waiting.WaitFor(_ => false, CancellationToken.None).AsTask()).WaitAsync(TimeSpan.FromSeconds(5)));
        }

        private sealed class Unit
        {
            public string Name { get; set; }
            public IPAddress Address { get; set; }
        }

        [Fact]
        public void Validation_ComposedSpecifications()
        {
            var local = new IPAddressSpecification(IPAddress.Loopback);
            var named = new PropertyMemberSpecification<Unit, string>(u => u.Name, StringSpecification.NotNullOrWhiteSpace);
            var onLocal = new PropertyMemberSpecification<Unit, IPAddress>(u => u.Address, local);
            // And needs both parts, so the blank name " " fails NotNullOrWhiteSpace even with a
            // loopback address.
            var valid = named.And(onLocal);

            Assert.True(valid.Matches(new Unit { Name = "E5", Address = IPAddress.Loopback }));
            Assert.False(valid.Matches(new Unit { Name = " ", Address = IPAddress.Loopback }));
            // An empty name fails the name check, so its negation matches. The null Address is
            // never consulted.
            Assert.True(named.Not().Matches(new Unit { Name = "" }));
            Assert.True(local.Or(new IPAddressSpecification(IPAddress.IPv6Loopback)).Matches(IPAddress.IPv6Loopback));
        }

        [Fact]
        public void Utilities_HexEndiannessAndMask()
        {
            var bytes = BinaryHelpers.HexStringToByteArray("0A-FF-10-01");
            Assert.Equal(new byte[] { 0x0A, 0xFF, 0x10, 0x01 }, bytes);
            // A dot works as a separator just as a dash does.
            Assert.Equal(new byte[] { 0x0A, 0xFF }, BinaryHelpers.HexStringToByteArray("0A.FF"));
            // Reversed, the bytes are 01 10 FF 0A. On a little-endian host that reads as
            // 0x0AFF1001, and Endianness.Reverse turns it into 0x0110FF0A.
            Assert.Equal((uint)0x0110FF0A, Endianness.Reverse(BitConverter.ToUInt32(bytes.Reverse().ToArray())));

            // Mask bits true,false,true keep indexes 0 and 2 (0x0A and 0x10). The fourth byte,
            // beyond the mask, is dropped.
            var kept = bytes.Mask(new BitArray(new[] { true, false, true })).ToArray();
            Assert.Equal(new byte[] { 0x0A, 0x10 }, kept);
            // Bits 1,0,1 packed from the least significant bit upward give 0b101, which is 5.
            Assert.Equal(new byte[] { 0x05 }, new BitArray(new[] { true, false, true }).GetBytes());
        }

        public struct Position
        {
            public short X;
            public short Y;
        }

        public sealed class Reading
        {
            public TSeriesDeviceModule Module;
            public int Value;
            public string Label;
            public Position Where;
        }

        [Fact]
        public void TSeries_PackUnpackAndModuleNames()
        {
            var source = new Reading { Module = TSeriesDeviceModule.MOD_SAT, Value = -5, Label = "gps1", Where = new Position { X = 1, Y = -2 } };
            byte[] packed;
            using (var packer = new Packer<Reading>(source))
                packed = packer.Add(r => r.Module).Add(r => r.Value).Add(r => r.Label).Add(r => r.Where).Pack();

            // The expected length counts one byte for the module, four for the int, four for the
            // four-character label and four for the two shorts.
            Assert.Equal(1 + 4 + 4 + 4, packed.Length);

            // The label is pre-sized to four characters, matching the four label bytes in packed.
            // The Take order mirrors the Add order.
            var target = new Reading { Label = new string(' ', 4) };
            using (var unpacker = new Unpacker<Reading>(target, packed))
                unpacker.Take(r => r.Module).Take(r => r.Value).Take(r => r.Label).Take(r => r.Where);

            Assert.Equal(TSeriesDeviceModule.MOD_SAT, target.Module);
            Assert.Equal(-5, target.Value);
            Assert.Equal("gps1", target.Label);
            Assert.Equal((short)-2, target.Where.Y);
            Assert.Equal("Satellite", TSeriesDeviceModuleUtil.GetFriendlyName(target.Module));

            // The converter writes an address as a JSON string and parses one back from a string.
            var ipJson = new Newtonsoft.Json.JsonSerializerSettings { Converters = { new IPAddressJsonConverter() } };
            Assert.Equal("\"127.0.0.1\"", Newtonsoft.Json.JsonConvert.SerializeObject(IPAddress.Loopback, ipJson));
            Assert.Equal(IPAddress.Parse("10.0.0.5"), Newtonsoft.Json.JsonConvert.DeserializeObject<IPAddress>("\"10.0.0.5\"", ipJson));
        }
    }
}
