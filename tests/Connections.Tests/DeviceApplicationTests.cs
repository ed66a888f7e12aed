/*
 * Builds device applications with `DeviceApplicationBuilder` and runs them through
 * `DeviceConnection`'s middleware pipeline over an in-memory pipe. Each test writes encrypted
 * packets from the device end and completes the pipe or waits for a timeout, then awaits the run.
 * It then checks the handled messages, the connection's features and the errors, summaries and
 * task runs. Routed messages are compared by their header fields, timestamp and encoded body
 * bytes.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Connections.Middleware;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace Connections.Tests
{
    /// <summary>
    /// A device application built with DeviceApplicationBuilder and the connection middlewares,
    /// over an in-memory duplex pipe.
    /// </summary>
    public class DeviceApplicationTests
    {
        /// <summary>
        /// Builds a V2 response with fixed header fields and a one-entry map holding `text` under
        /// the Imei key. Different text gives different body bytes, so messages can be told apart.
        /// </summary>
        private static ESeriesRoutedMessageV2 Message(string text)
        {
            var message = ESeriesRoutedMessageV2.Create(MessageType.Response);
            message.MessageHeader.Component = Component.Hatch;
            message.MessageHeader.LocationNumber = 3;
            message.DeviceTimestamp = 1_700_000_000_123;
            message.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map,
                new ESeriesMap(MessageMapKey.Imei, new ESeriesTypedMessage(MessageValueType.String, new ESeriesString(text))));
            return message;
        }

        /// <summary>
        /// Adds the device-id and connection-id steps, then the default handlers run in parallel.
        /// These handlers deliver messages to `DeviceConnection.Handler`.
        /// </summary>
        private static DeviceApplicationBuilder Application() =>
            new DeviceApplicationBuilder().AddDeviceId().AddConnectionId().Parallel(p => p.ProcessDefaultHandlers());

        /// <summary>
        /// Typed bodies are compared by their encoded bytes from `DeviceConnection.Body`.
        /// </summary>
        private static void AssertSame(ESeriesRoutedMessageV2 sent, IESeriesRoutedMessage received)
        {
            Assert.Equal(sent.MessageHeader.MessageType.Id, received.MessageHeader.MessageType.Id);
            Assert.Equal(sent.MessageHeader.Component.Id, received.MessageHeader.Component.Id);
            Assert.Equal(sent.MessageHeader.LocationNumber, received.MessageHeader.LocationNumber);
            Assert.Equal(sent.DeviceTimestamp, received.DeviceTimestamp);
            Assert.Equal(DeviceConnection.Body(sent.TypedMessage), DeviceConnection.Body(received.TypedMessage));
        }

        [Fact]
        public async Task Device_frames_arrive_as_routed_messages_with_id_and_encryptor_from_the_first_frame()
        {
            var device = new DeviceConnection();
            var first = Message("356938035643809");
            var second = Message("second");
            // The task handler runs alongside the message handlers; its runs are checked at the
            // end.
            var run = device.RunAsync(Application().Parallel(p => p.HandleTask<DeviceConnection.TaskCounter>()), TimeSpan.FromSeconds(10));

            await device.SendAsync(DeviceConnection.DeviceId, DeviceConnection.V2Frame(first), DeviceConnection.V2Frame(second));
            // Completing the device end's output ends the input, which lets the run finish after
            // both frames.
            await device.Pipes.Application.Output.CompleteAsync();
            await run;

            Assert.Empty(device.Context.Errors);
            Assert.Equal(DeviceConnection.DeviceId, device.Context.Features.Get<IDeviceIdFeature>().DeviceId);
            Assert.Equal(DeviceConnection.DeviceId, device.Transport.DeviceId);
            Assert.Equal(DeviceConnection.DeviceId, device.Context.Features.Get<IDeviceEncryptorFeature>().Encryptor.DeviceId);
            Assert.Equal(2, device.Handler.Messages.Count);
            AssertSame(first, device.Handler.Messages[0]);
            AssertSame(second, device.Handler.Messages[1]);
            // The connection id comes from `DeviceConnection.Context`, and the CRC result is added
            // by the server for each message.
            Assert.Equal("connection-1", device.Handler.Messages[0].ServerHeader.Metadata["ConnectionId"]);
            Assert.Equal(true, device.Handler.Messages[1].ServerHeader.Metadata["CrcMatched"]);
            // On a clean end one summary is posted, and its context is null.
            Assert.Null(Assert.Single(device.Summaries.Errors));
            var runs = device.Services.GetRequiredService<DeviceConnection.TaskCounter>().Runs;
            Assert.NotEmpty(runs);
            // Each task run saw the device id learned from the first frame.
            Assert.All(runs, id => Assert.Equal(DeviceConnection.DeviceId, id));
        }

        [Fact]
        public async Task Segmented_message_is_put_back_together()
        {
            var device = new DeviceConnection();
            var whole = Message(new string('x', 250));
            var frame = DeviceConnection.V2Frame(whole);
            // Split into segments of at most 100 bytes under token 7; the assert below shows the
            // 250-character message needs three.
            var segments = DeviceConnection.Segments(whole, frame, 100, token: 7);
            var after = Message("after");
            var run = device.RunAsync(Application(), TimeSpan.FromSeconds(10));

            // Out of order, then a whole message
            await device.SendAsync(DeviceConnection.DeviceId, segments[1], segments[0], segments[2], DeviceConnection.V2Frame(after));
            await device.Pipes.Application.Output.CompleteAsync();
            await run;

            Assert.Equal(3, segments.Length);
            Assert.Equal(2, device.Handler.Messages.Count);
            AssertSame(whole, device.Handler.Messages[0]);
            Assert.Equal(true, device.Handler.Messages[0].ServerHeader.Metadata["Segmented"]);
            AssertSame(after, device.Handler.Messages[1]);
        }

        [Fact]
        public async Task Dead_closed_or_unidentified_connections_are_aborted_before_the_application()
        {
            // No data within the dead-connection timeout
            var silent = new DeviceConnection();
            var applicationRan = false;
            // 100 ms with no data trips the dead-connection timeout; this failure posts a summary.
            await silent.RunAsync(Application(), TimeSpan.FromMilliseconds(100), _ => applicationRan = true);
            Assert.IsType<DeadConnectionHandlerMiddleware.DeadConnectionException>(Assert.Single(silent.Context.Errors));
            Assert.Single(silent.Summaries.Errors);

            // Closed with no data: aborted, reported with neither log nor summary
            var closed = new DeviceConnection();
            // The input is completed before the run, so the connection closes having received
            // nothing.
            await closed.Pipes.Application.Output.CompleteAsync();
            await closed.RunAsync(Application(), TimeSpan.FromSeconds(10), _ => applicationRan = true);
            var noData = Assert.IsType<DeadConnectionHandlerMiddleware.NoDataReceivedException>(Assert.Single(closed.Context.Errors));
            Assert.Equal(ExceptionReportOptions.WithNoLogging | ExceptionReportOptions.WithNoSummary, noData.GetReportingOptions());
            Assert.Empty(closed.Summaries.Errors);

            // A first packet bearing an id that is not an E-series id
            var stranger = new DeviceConnection();
            // `Stranger` has a key in the provider, so the refusal comes from the id check, not
            // from a missing key.
            var run = stranger.RunAsync(Application(), TimeSpan.FromSeconds(10), _ => applicationRan = true);
            await stranger.SendAsync(DeviceConnection.Stranger, DeviceConnection.V2Frame(Message("x")));
            await run;
            var error = Assert.IsType<AcquireDeviceIdAndEncryptorMiddleware.AuthenticationErrorException>(Assert.Single(stranger.Context.Errors));
            Assert.IsType<AcquireDeviceIdAndEncryptorMiddleware.IllegalDeviceIdAuthenticationException>(error.InnerException);
            // A refused id leaves no device-id feature on the connection.
            Assert.Null(stranger.Context.Features.Get<IDeviceIdFeature>());

            // This flag is shared by all three cases; it stays false because each connection was
            // stopped before the application step.
            Assert.False(applicationRan);
        }

        [Fact]
        public async Task Idle_connection_is_aborted_on_heartbeat()
        {
            var device = new DeviceConnection();
            // A 500 ms idle timeout; the dead-connection timeout is 10 s here, so only the idle
            // check can fire.
            var run = device.RunAsync(new DeviceApplicationBuilder().AddDeviceId()
                .AddConnectionTimeout(TimeSpan.FromMilliseconds(500))
                .Parallel(p => p.ProcessDefaultHandlers()), TimeSpan.FromSeconds(10));
            await device.SendAsync(DeviceConnection.DeviceId, DeviceConnection.V2Frame(Message("x")));

            // A heartbeat within the timeout leaves the connection open
            for (var i = 0; i < 500 && device.Handler.Messages.Count == 0; i++) await Task.Delay(10);
            Assert.Single(device.Handler.Messages);
            // This tick comes right after a message, well inside 500 ms, so it must not abort.
            device.Transport.Tick();
            Assert.Empty(device.Context.Errors);

            // 700 ms exceeds the 500 ms idle limit, so the next tick aborts the connection and the
            // run ends.
            await Task.Delay(700);
            device.Transport.Tick();
            await run;

            var error = Assert.IsType<ConnectionAbortedException>(Assert.Single(device.Context.Errors));
            Assert.Contains("idle", error.Message);
            Assert.Single(device.Handler.Messages);
        }
    }
}
