/*
 * Exercises the pipeline utilities: frame reading and the exception policy over ReadOnlySequence
 * buffers, the reusable AsyncOperation, the batching and channel hosted services, traffic logging
 * through a channel logger factory, and the loop status of DuplexPipeStream. Test doubles subclass
 * the services to record what reaches their hooks, and MemoryUploader keeps uploaded traffic in a
 * memory stream so it can be read back as entries. Several tests depend on call order: starting
 * before enqueueing, disposing a scope before reading its uploads, and awaiting a pooled
 * operation's result before owning it again.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.IO.Pipelines;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using SyveVik.Devices.Utility.Pipelines.Exceptions;
using SyveVik.Devices.Utility.Pipelines.Logging.Traffic;
using SyveVik.Devices.Utility.Pipelines.Operations;
using SyveVik.Devices.Utility.Pipelines.Processing;
using SyveVik.Devices.Utility.Pipelines.Services;

namespace Utility.Tests
{
    /// <summary>
    /// 014 rules: framing and the exception policy, operations, batching, traffic upload, files.
    /// </summary>
    public class PipelineTests
    {
        [Fact]
        public void FrameReader_KeepsAPartialFrameAndTakesOneWholeFrame()
        {
            var reader = new JobTests.FourByteReader();
            byte[] frame = null;

            var partial = new ReadOnlySequence<byte>(new byte[] { 1, 2, 3 });
            // Three bytes are not a frame: the reader returns false, consumes nothing and marks
            // everything examined, so the pipe waits for more data instead of rereading the same
            // bytes.
            Assert.False(reader.ReadFrame(partial, out var consumed, out var examined, ref frame, out _));
            Assert.Equal(partial.Start, consumed);
            Assert.Equal(partial.End, examined);

            var whole = new ReadOnlySequence<byte>(new byte[] { 1, 2, 3, 4, 5 });
            // With five bytes it takes exactly four, leaving the fifth as the one-byte remainder
            // after consumed.
            Assert.True(reader.ReadFrame(whole, out consumed, out _, ref frame, out _));
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, frame);
            Assert.Equal(1, whole.Slice(consumed).Length);
        }

        [Fact]
        public void ExceptionPolicy_KeepsBytesForAwaitedDataAndThrowsForUnregistered()
        {
            var buffer = new ReadOnlySequence<byte>(new byte[8]);
            // resetToStart makes an awaited-data exception leave the buffer unconsumed while
            // examining all of it; with log and throwException off, Apply returns normally.
            var handlers = new PipeExceptionHandlers().Add<AwaitingMoreDataException>(resetToStart: true, log: false, throwException: false);

            handlers.Apply(AwaitingMoreDataException.Default, buffer, out var consumed, out var examined);
            Assert.Equal(buffer.Start, consumed);
            Assert.Equal(buffer.End, examined);

            // An exception type with no registered handler is rethrown unchanged.
            Assert.Throws<InvalidDataException>(() => handlers.Apply(new InvalidDataException(), buffer, out _, out _));
        }

        [Fact]
        public async Task PooledOperation_IsReusedAfterItsResultIsRead_AndCancelableOneCancels()
        {
            var op = new AsyncOperation<int>(runContinuationsAsynchronously: false, pooled: true);

            // Ownership is taken once per use: a second TryOwnAndReset fails while the operation
            // is still in use.
            Assert.True(op.TryOwnAndReset());
            Assert.False(op.TryOwnAndReset());
            var first = op.ValueTaskOfT;
            // Only the first result counts; a later TrySetResult returns false.
            Assert.True(op.TrySetResult(1));
            Assert.False(op.TrySetResult(2));
            Assert.Equal(1, await first);

            // Reuse comes after the first result has been awaited; the same object then hands out
            // a fresh ValueTask for the next result.
            Assert.True(op.TryOwnAndReset());
            var second = op.ValueTaskOfT;
            op.TrySetException(new TimeoutException());
            await Assert.ThrowsAsync<TimeoutException>(async () => await second);

            using var cts = new CancellationTokenSource();
            // Not pooled; cancelling the token ends the pending task with a cancellation
            // exception, and ThrowsAnyAsync also accepts its subclass TaskCanceledException.
            var cancelable = new AsyncOperation<int>(true, cts.Token);
            var pending = cancelable.ValueTaskOfT;
            cts.Cancel();
            await Assert.ThrowsAnyAsync<OperationCanceledException>(async () => await pending);
            // Once cancelled, the operation is complete and refuses a late result.
            Assert.False(cancelable.TrySetResult(3));
        }

        /// <summary>
        /// Collects items as the base service dequeues them and records a batch each time
        /// PerformBatch runs.
        /// </summary>
        private sealed class CountingBatcher : BatchProcessingService<int>
        {
            private readonly List<int> _current = new List<int>();
            public readonly ConcurrentQueue<int[]> Batches = new ConcurrentQueue<int[]>();

            public CountingBatcher(BatchProcessingOptions options) : base(options, null) { }

            protected override Task OnDequeuedFromBatch(int item)
            {
                _current.Add(item);
                return Task.CompletedTask;
            }

            protected override Task PerformBatch()
            {
                // The base class's _batched count must match the items collected since the last
                // batch, so counting and dequeuing stay in step.
                Assert.Equal(_current.Count, _batched);
                Batches.Enqueue(_current.ToArray());
                _current.Clear();
                return Task.CompletedTask;
            }
        }

        [Fact]
        public async Task BatchService_PerformsFullBatchesThenTheRestOnStop()
        {
            // Batch size 2 with a five-minute interval, so within the test only a full batch or
            // the stop can trigger PerformBatch.
            var batcher = new CountingBatcher(new BatchProcessingOptions { BatchSize = 2, FlushInterval = TimeSpan.FromMinutes(5) });
            IHostedService hosted = batcher;
            await hosted.StartAsync(CancellationToken.None);

            foreach (var i in Enumerable.Range(1, 5))
                Assert.True(batcher.Enqueue(i));

            await hosted.StopAsync(CancellationToken.None);

            // Five items give two full batches, and StopAsync performs the remaining partial batch
            // [5].
            Assert.Equal(new[] { new[] { 1, 2 }, new[] { 3, 4 }, new[] { 5 } }, batcher.Batches.ToArray());
            // After stopping, Enqueue refuses new items.
            Assert.False(batcher.Enqueue(6));
        }

        [Fact]
        public async Task BatchService_PerformsAnIncompleteBatchAfterTheInterval()
        {
            // A batch of 10 never fills with one item, so only the 50 ms interval can perform it.
            var batcher = new CountingBatcher(new BatchProcessingOptions { BatchSize = 10, FlushInterval = TimeSpan.FromMilliseconds(50) });
            await batcher.StartAsync(CancellationToken.None);
            batcher.Enqueue(1);

            var waited = 0;
            // Polls every 20 ms for up to 100 tries, about two seconds, instead of relying on one
            // fixed wait.
            while (batcher.Batches.IsEmpty && waited++ < 100)
                await Task.Delay(20);

            Assert.Equal(new[] { 1 }, batcher.Batches.Single());
            await batcher.StopAsync(CancellationToken.None);
        }

        /// <summary>
        /// Records channel items and can fail either hook on request; the stopping hook writes 9 to
        /// the channel.
        /// </summary>
        private sealed class FlushingService : ChannelProcessingService<int>
        {
            public readonly List<int> Handled = new List<int>();
            public bool FailToStart, FailToStop;

            protected override ValueTask OnChannelItemReceived(int te)
            {
                Handled.Add(te);
                return default;
            }

            protected override async Task OnServiceStarted()
            {
                // Yielding first makes each hook finish asynchronously, so the test shows the
                // service awaits the hook rather than only starting it.
                await Task.Yield();
                if (FailToStart) throw new InvalidOperationException("starting failed");
            }

            protected override async Task OnServiceStopping()
            {
                await Task.Yield();
                if (FailToStop) throw new InvalidOperationException("stopping failed");
                // Written during stopping, the item must still be handled before StopAsync
                // returns, since Handled is checked right after.
                WriteToChannel(9);
            }
        }

        [Fact]
        public async Task ChannelService_AwaitsItsStartedAndStoppingHooks()
        {
            var service = new FlushingService();
            await service.StartAsync(CancellationToken.None);
            await service.StopAsync(CancellationToken.None);
            Assert.Equal(new[] { 9 }, service.Handled);

            var failing = new FlushingService { FailToStop = true };
            await failing.StartAsync(CancellationToken.None);
            // Exceptions from either hook reach the caller of StopAsync or StartAsync.
            await Assert.ThrowsAsync<InvalidOperationException>(() => failing.StopAsync(CancellationToken.None));
            await Assert.ThrowsAsync<InvalidOperationException>(() => new FlushingService { FailToStart = true }.StartAsync(CancellationToken.None));
        }

        /// <summary>Collects uploads in memory in place of remote storage.</summary>
        private sealed class MemoryUploader : ITrafficUploader
        {
            public readonly MemoryStream Uploaded = new MemoryStream();
            public readonly List<int> BatchNumbers = new List<int>();
            public bool Enabled => true;
            public bool FlagTransportAsBad => true;

            /// <summary>
            /// Appends every segment of the sequence in order, so the stream holds all uploads back
            /// to back.
            /// </summary>
            public Task<bool> Upload(IChannelLogger logger, int batchCount, long offset, ReadOnlySequence<byte> data)
            {
                BatchNumbers.Add(batchCount);
                foreach (var segment in data)
                    Uploaded.Write(segment.Span);
                return Task.FromResult(true);
            }

            public Task<bool> BatchPortion(IChannelLogger logger, ReadOnlySequence<byte> data) => Task.FromResult(false);
            public Task<bool> CommitAsync(IChannelLogger logger, IEnumerable<KeyValuePair<string, string>> additionalMetadata = null) => Task.FromResult(true);
            public string CreateFileName(string loggerName) => loggerName + ".bin";
            public string GetFileUri(string loggerName) => "mem://" + loggerName;
            public Task StartAsync(CancellationToken cancellationToken) => Task.CompletedTask;
            public Task StopAsync(CancellationToken cancellationToken) => Task.CompletedTask;
        }

        /// <summary>
        /// Every ILogger&lt;T&gt; request gets a NullLogger; the tests read bytes from the
        /// MemoryUploader they resolve here, so they rely on the factory using that same registered
        /// instance.
        /// </summary>
        private static ServiceProvider TrafficLoggingServices() => new ServiceCollection()
            .AddSingleton(typeof(Microsoft.Extensions.Logging.ILogger<>), typeof(Microsoft.Extensions.Logging.Abstractions.NullLogger<>))
            .AddChannelLoggerFactory<MemoryUploader>()
            .Configure<ChannelLoggerFactoryOptions>(o => o.Enabled = true)
            .BuildServiceProvider();

        [Fact]
        public async Task TrafficLogging_UploadsWritesThatReadBackAsEntries()
        {
            var services = TrafficLoggingServices();
            var factory = services.GetRequiredService<IChannelLoggerFactory>();
            var uploader = services.GetRequiredService<MemoryUploader>();

            var scope = factory.CreateChannelLoggerScope("conn-1");
            var logger = scope.CreateChannelLogger("rx", ChannelDirection.Upstream);
            await logger.WriteAsync(new byte[] { 1, 2, 3 });
            await logger.WriteAsync(new byte[] { 4 });
            // Disposing the scope ends its loggers, and the uploads are read only after this.
            await scope.DisposeAsync();

            Assert.Equal(("conn-1.rx.Upstream.bin", "mem://conn-1.rx.Upstream"), scope.LogNames.Single());
            // Rewound first, since the uploads left the stream position at its end.
            uploader.Uploaded.Position = 0;
            var entries = TrafficEntry.ReadAllTraffic(uploader.Uploaded).ToArray();
            Assert.Equal(new byte[] { 1, 2, 3 }, entries[0].Item2.ToArray());
            // The second entry's Index is 3, the length of the first write.
            Assert.Equal(3, entries[1].Item1.Index);
            Assert.Equal(new byte[] { 4 }, entries[1].Item2.ToArray());
        }

        [Fact]
        public async Task TrafficLogging_ScopeListsItsLogsAndEndsOnDispose()
        {
            var factory = TrafficLoggingServices().GetRequiredService<IChannelLoggerFactory>();
            var scope = factory.CreateChannelLoggerScope("conn-2");
            scope.CreateChannelLogger("rx", ChannelDirection.Upstream);

            // A logger created while the names are being read is listed the next time.
            foreach (var name in scope.LogNames)
                scope.CreateChannelLogger("tx", ChannelDirection.Downstream);
            // Enumerating LogNames while adding a logger does not throw, and the second logger is
            // listed once enumeration finishes.
            Assert.Equal(2, scope.LogNames.Count());

            // A logger created on an ended scope is aborted at once.
            await scope.DisposeAsync();
            var late = scope.CreateChannelLogger("late", ChannelDirection.Upstream);
            // The late logger's write fails with InvalidOperationException.
            await Assert.ThrowsAsync<InvalidOperationException>(() => late.WriteAsync(new byte[] { 1 }).AsTask());

            // The scope id, used again, gets a new live scope.
            Assert.False(factory.CreateChannelLoggerScope("conn-2").Token.IsCancellationRequested);
        }

        [Fact]
        public async Task DuplexPipeStream_ReportsFailedAndAbortedLoops()
        {
            // An ended, read-only stream fails both the receive and the send loop.
            using var failing = new DuplexPipeStream(new MemoryStream(new byte[0], writable: false));
            var run = failing.RunAsync(CancellationToken.None);
            // Writing to Output gives the send loop something to push into the read-only stream,
            // which is what makes that loop fault.
            await ((IDuplexPipe)failing).Output.WriteAsync(new byte[] { 1 });
            // WaitAsync bounds the wait to five seconds, so a loop that never ends fails the test
            // instead of hanging it.
            await run.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(PipeTaskStatus.Faulted, failing.Status.ReceiveStatus);
            Assert.Equal(PipeTaskStatus.Faulted, failing.Status.SendStatus);

            // Abort cancels both loops while they wait.
            using var idle = new DuplexPipeStream(new Pipe().Reader.AsStream());
            // The pipe's writer is never written or completed, so both loops stay waiting until
            // Abort.
            run = idle.RunAsync(CancellationToken.None);
            idle.Abort();
            await run.WaitAsync(TimeSpan.FromSeconds(5));
            Assert.Equal(PipeTaskStatus.Cancelled, idle.Status.ReceiveStatus);
            Assert.Equal(PipeTaskStatus.Cancelled, idle.Status.SendStatus);
        }
    }
}
