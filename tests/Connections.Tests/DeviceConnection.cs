/*
 * Hosts the connection pipeline in memory for the tests. Its services hold the keys, framing,
 * message handlers and recorders the middlewares and application resolve. `RunAsync` chains the
 * summary, dead-timeout and id/encryption middlewares with a final step that builds
 * `PacketTransport` and runs the application. The transport decrypts each packet before
 * routed-message parsing. `SendAsync` plays the device, writing one encrypted packet per frame
 * into the pipe's application side. The static helpers build V2 frames, segment frames and body
 * bytes for sending and comparing.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging.Abstractions;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Builders;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.Cryptography.Device.KeyProviders;
using SyveVik.Devices.Cryptography.Extensions;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.ESeries.Abstractions.Messages.Processing;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Abstractions.Resolver.Manual;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Connections;
using SyveVik.Devices.ESeries.Connections.Features;
using SyveVik.Devices.ESeries.Connections.Middleware;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Identity;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing;
using SyveVik.Devices.ESeries.Messaging.Processing;
using SyveVik.Devices.ESeries.Messaging.Processing.Packet;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.Utility.Pipelines.Services;
using SyveVik.Devices.ESeries.Services;

namespace Connections.Tests
{
    /// <summary>
    /// Stand-in for the server host the connection pipeline runs in: one in-memory duplex pipe, the
    /// services the middlewares take from the connection, a transport that decrypts each packet
    /// with the connection's encryptor before the routed-message reader sees it, and the device
    /// end that writes encrypted packets.
    /// </summary>
    internal sealed class DeviceConnection
    {
        /// <summary>
        /// Both ids map to the same key in the provider, so a refusal of `Stranger` comes only from
        /// id validation.
        /// </summary>
        public const string DeviceId = "E4AC00042";
        public const string Stranger = "E4A|00042";
        public static readonly byte[] Key = Convert.FromHexString("000102030405060708090a0b0c0d0e0f");

        /// <summary>
        /// An empty subclass used as the connection context object.
        /// </summary>
        private sealed class Connection : TransportConnection { }

        /// <summary>
        /// The host's transport: packet layer (decryption) under the routed-message framing.
        /// </summary>
        public sealed class PacketTransport : ESeriesBufferedTransport
        {
            /// <summary>
            /// Reads and decrypts the packet layer; its encryptor is set in `InstallContext`.
            /// </summary>
            private readonly ESeriesPacketFramer.ESeriesPacketHeaderFrameReader _packets =
                new ESeriesPacketFramer.ESeriesPacketHeaderFrameReader(new PacketFramingOptions(), null);

            public PacketTransport(ESeriesRoutedMessageFrameWriterBase writer, ESeriesRoutedMessageFrameReaderBase reader)
                : base(writer, reader) { }

            /// <summary>
            /// This call must come after `AcquireDeviceIdAndEncryptionKey` has run, because the
            /// encryptor is read from the feature that middleware sets.
            /// </summary>
            public override void InstallContext(ConnectionContext context)
            {
                base.InstallContext(context);
                _packets.Encryptor = context.Features.Get<IDeviceEncryptorFeature>().Encryptor;
            }

            protected override bool ReadFrame(ReadOnlySequence<byte> buffer, out SequencePosition consumed,
                out SequencePosition examined, ref IESeriesRoutedMessage element, out Exception ex)
            {
                // One routed frame per packet; a stored segment consumes its packet without a message.
                while (true)
                {
                    (ESeriesPacketHeader, ReadOnlyMemory<byte>) packet = default;
                    // Returning false asks the pipe for more data when the packet is not complete
                    // yet.
                    if (!_packets.ReadFrame(buffer, out consumed, out examined, ref packet, out ex)) return false;
                    // The routed frame is parsed from the decrypted packet payload alone, so its
                    // own positions are discarded and `consumed` stays at the packet's end.
                    if (base.ReadFrame(new ReadOnlySequence<byte>(packet.Item2), out _, out _, ref element, out ex)) return true;
                    // A parse error ends the read and hands the exception back to the caller.
                    if (ex != null) return false;
                    // A stored segment yields no message, so reading moves past that packet and
                    // tries the next. Slices keep `SequencePosition` values valid for the caller's
                    // buffer.
                    buffer = buffer.Slice(consumed);
                }
            }
        }

        /// <summary>
        /// Keeps messages in arrival order; the tests index into it.
        /// </summary>
        public sealed class Collector : IESeriesRoutedMessageHandler
        {
            public readonly List<IESeriesRoutedMessage> Messages = new List<IESeriesRoutedMessage>();
            public void Handle(IESeriesRoutedMessage message, object context = null) => Messages.Add(message);
        }

        public sealed class SummaryRecorder : IConnectionSummaryService
        {
            /// <summary>
            /// Holds the context passed with each summary: null for a clean end, non-null for a
            /// dead connection.
            /// </summary>
            public readonly List<object> Errors = new List<object>();
            public Task PostConnectionSummaryAsync(DateTimeOffset start, DateTimeOffset end, ConnectionContext connectionContext, object context = null)
            {
                Errors.Add(context);
                return Task.CompletedTask;
            }
        }

        public sealed class TaskCounter : ITaskHandler
        {
            public readonly List<string> Runs = new List<string>();
            public string HandlerName => nameof(TaskCounter);
            public int IterationDelay => 50;
            public Task CheckForAndPerformTasksAsync(ESeriesBufferedTransport transport, System.Threading.CancellationToken token)
            {
                // Records the device id the transport holds at each call, under a lock on the
                // list.
                lock (Runs) Runs.Add(transport.DeviceId);
                return Task.CompletedTask;
            }
        }

        public readonly Collector Handler = new Collector();
        public readonly SummaryRecorder Summaries = new SummaryRecorder();
        public readonly ServiceProvider Services;
        /// <summary>
        /// The test writes device data to `Application.Output`; `Transport` is the side given to
        /// the connection context.
        /// </summary>
        public readonly DuplexPipe.DuplexPipePair Pipes = DuplexPipe.CreateConnectionPair(new PipeOptions(), new PipeOptions());
        public readonly TransportConnection Context;
        /// <summary>
        /// Set only when the pipeline reaches the application step, so it stays null for
        /// connections aborted before that.
        /// </summary>
        public PacketTransport Transport;
        private readonly ESeriesPacketFramer.ESeriesPacketHeaderFrameWriter _devicePackets;

        public DeviceConnection()
        {
            // The handler and recorders are registered as instances so tests can read them
            // directly. The device-id validator is what refuses `Stranger`.
            var services = new ServiceCollection().AddLogging()
                .UseEncodedKeyProvider(new DictionaryEncodedKeyProvider(new Dictionary<string, string> { [DeviceId] = Convert.ToBase64String(Key), [Stranger] = Convert.ToBase64String(Key) }))
                .ConfigureDefaultDeviceEncryption()
                .AddPacketHandler<ESeriesPacketHeaderFactory>(o => o.DeviceIdValidator = ESeriesDeviceIdDefaultAlgorithms.ValidateDeviceId)
                .AddSingleton<IESeriesMessageResolver>(new ESeriesMessageResolverBuilder().AddDefaults().Build())
                .UseMessageFraming<ESeriesRoutedMessageReaderV2, ESeriesRoutedMessageWriterV2, ESeriesMessageBufferReader, ESeriesMessageBufferWriter>()
                .AddSingleton<IESeriesMessageHandlers, ESeriesMessageHandler>()
                .AddSingleton<IESeriesRoutedMessageHandler>(Handler)
                .AddSingleton<IConnectionSummaryService>(Summaries)
                .AddTaskHandler<TaskCounter>();
            Services = services.BuildServiceProvider();

            Context = new Connection { ConnectionId = "connection-1", Transport = Pipes.Transport, Application = Pipes.Application };
            // The middlewares resolve their services from this feature, not from a constructor.
            Context.Features.Set<IServiceProvider>(Services);

            // Uses the encryptor factory from the same services, so the device end encrypts with
            // the keys the server side resolves.
            _devicePackets = new ESeriesPacketFramer.ESeriesPacketHeaderFrameWriter(
                new PacketFramingOptions { EncryptorFactory = Services.GetRequiredService<IDeviceEncryptorFactory>() });
        }

        /// <summary>
        /// The connection middlewares, then the device application over the packet transport.
        /// </summary>
        public Task RunAsync(DeviceApplicationBuilder application, TimeSpan deadTimeout, Action<ConnectionContext> onApplication = null)
        {
            var app = application.Build();
            // Order matters. Summaries wrap everything, so aborted connections are also reported.
            // The dead timeout comes before device identification, and the final step only runs
            // once an id and encryptor are known.
            ConnectionDelegate pipeline = new ConnectionMiddlewareBuilder()
                .LogConnectionSummaries()
                .DeadConnectionTimeout(deadTimeout)
                .AcquireDeviceIdAndEncryptionKey()
                .Use(next => async context =>
                {
                    // Invoked first in the final step, so a test that never sees it knows an
                    // earlier middleware stopped the connection.
                    onApplication?.Invoke(context);
                    Transport = new PacketTransport(Services.GetRequiredService<ESeriesRoutedMessageFrameWriterBase>(),
                        Services.GetRequiredService<ESeriesRoutedMessageFrameReaderBase>());
                    // Features the transport and application take from the context are set before
                    // `InstallContext`.
                    context.Features.Set<IAsyncResourceCounter>(new AsyncResourceCounter(default, NullLogger.Instance));
                    context.Features.Set<IMiddlewareTaskTrackerFeature>(new MiddlewareTaskTrackerFeature());
                    Transport.InstallContext(context);
                    await application.ApplyOnConnected(Transport);
                    // The pumps are started before the application runs and awaited after it, so
                    // the run ends only once the input is exhausted.
                    var pumps = Transport.RunAsync();
                    await app(Transport);
                    await pumps;
                })
                .Build();
            // The 20-second limit turns a hung pipeline into a `TimeoutException` instead of a
            // stuck test.
            return pipeline(Context).WaitAsync(TimeSpan.FromSeconds(20));
        }

        /// <summary>
        /// The device end: one encrypted packet per frame.
        /// </summary>
        public async Task SendAsync(string deviceId, params byte[][] frames)
        {
            foreach (var frame in frames)
            {
                // The packet header carries `deviceId` in ASCII, and each frame is flushed on its
                // own so it arrives as a separate write.
                _devicePackets.WriteFrame((new ESeriesPacketHeader { DeviceId = Encoding.ASCII.GetBytes(deviceId) }, frame), Pipes.Application.Output);
                await Pipes.Application.Output.FlushAsync();
            }
        }

        /// <summary>
        /// Encodes a routed message as a complete V2 frame, header included.
        /// </summary>
        public static byte[] V2Frame(IESeriesRoutedMessage message)
        {
            var writer = new ArrayBufferWriter<byte>();
            new ESeriesRoutedMessageWriterV2(new RoutedMessageFrameWriterOptions { MessageFrameWriter = new ESeriesMessageBufferWriter() })
                .WriteFrame(message, writer);
            return writer.WrittenSpan.ToArray();
        }

        /// <summary>
        /// Splits a V2 frame's body and CRC into segment frames of at most segmentLength bytes.
        /// </summary>
        public static byte[][] Segments(ESeriesRoutedMessageV2 message, byte[] frame, int segmentLength, byte token)
        {
            // The payload is everything after the fixed V2 header, that is, the body and CRC.
            var payload = frame.AsSpan(ESeriesMessageHeaderV2.Size).ToArray();
            var header = (ESeriesMessageHeaderV2)message.MessageHeader.Clone();
            header.Flags |= MessageFlags.Segmented;
            // Each segment header carries the flag and the whole payload length, not the part's
            // length.
            header.PayloadLength = (ushort)payload.Length;
            // Ceiling division: a 260-byte payload with a segment length of 100 gives (260 + 99) /
            // 100 = 3 segments.
            var total = (payload.Length + segmentLength - 1) / segmentLength;

            return Enumerable.Range(0, total).Select(i =>
            {
                var part = payload.Skip(i * segmentLength).Take(segmentLength).ToArray();
                var segment = new byte[ESeriesMessageHeaderV2.Size + 5 + part.Length];
                Span<byte> span = segment;
                header.Write(ref span);
                // Bytes 21 to 25 carry the token, the segment index, the segment count and the
                // little-endian segment length; the part itself starts at offset 26.
                segment[21] = token;
                segment[22] = (byte)i;
                segment[23] = (byte)total;
                // Every segment states the full `segmentLength`, including a shorter last one.
                System.Buffers.Binary.BinaryPrimitives.WriteUInt16LittleEndian(segment.AsSpan(24), (ushort)segmentLength);
                part.CopyTo(segment, 26);
                return segment;
            }).ToArray();
        }

        public static byte[] Body(ESeriesTypedMessage message)
        {
            var writer = new ArrayBufferWriter<byte>();
            // `WriteFrame`'s returned count is passed to `Advance`, so `WrittenSpan` covers
            // exactly the encoded body.
            writer.Advance(new ESeriesMessageBufferWriter().WriteFrame(message, writer));
            return writer.WrittenSpan.ToArray();
        }
    }
}
