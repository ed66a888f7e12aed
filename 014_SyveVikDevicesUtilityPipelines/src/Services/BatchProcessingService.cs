using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;

namespace SyveVik.Devices.Utility.Pipelines.Services
{
    /// <summary>
    /// Hosted service that takes queued items one at a time on a background loop, hands each to
    /// <see cref="OnDequeuedFromBatch"/> and calls <see cref="PerformBatch"/> once the batch holds
    /// <see cref="BatchProcessingOptions.BatchSize"/> items or its first item is
    /// <see cref="BatchProcessingOptions.FlushInterval"/> old. Stopping performs the last batch with
    /// every item queued before the stop. A failed batch is logged and not retried.
    /// </summary>
    public abstract class BatchProcessingService<TItem> : IHostedService
    {
        private readonly Channel<TItem> _channel = Channel.CreateUnbounded<TItem>(new UnboundedChannelOptions { SingleReader = true });
        private Task _processTask;

        protected readonly BatchProcessingOptions _options;
        protected ILogger _logger;

        /// <summary>
        /// The number of items in the current batch.
        /// </summary>
        protected int _batched;

        /// <summary>
        /// Creates the service; null options give the defaults, a null logger logs nothing.
        /// </summary>
        protected BatchProcessingService(BatchProcessingOptions options, ILogger logger)
        {
            _options = options ?? new BatchProcessingOptions();
            _logger = logger ?? NullLogger.Instance;
        }

        /// <summary>
        /// Queues <paramref name="item"/>; false once the service has stopped.
        /// </summary>
        public bool Enqueue(TItem item) => _channel.Writer.TryWrite(item);

        /// <summary>
        /// Adds a dequeued item to the current batch.
        /// </summary>
        protected abstract Task OnDequeuedFromBatch(TItem item);

        /// <summary>
        /// Processes the current batch.
        /// </summary>
        protected abstract Task PerformBatch();

        /// <summary>
        /// Starts the background loop; a second call does nothing.
        /// </summary>
        public Task StartAsync(CancellationToken cancellationToken)
        {
            _processTask ??= Task.Run(ProcessAsync);
            return Task.CompletedTask;
        }

        /// <summary>
        /// Takes no more items and completes once the last batch has been performed.
        /// </summary>
        public Task StopAsync(CancellationToken cancellationToken)
        {
            _channel.Writer.TryComplete();
            return _processTask?.WaitAsync(cancellationToken) ?? Task.CompletedTask;
        }

        private async Task ProcessAsync()
        {
            var reader = _channel.Reader;
            long batchStarted = 0;

            while (true)
            {
                bool more;

                if (_batched == 0)
                {
                    more = await reader.WaitToReadAsync().ConfigureAwait(false);
                }
                else
                {
                    var remaining = _options.FlushInterval - Stopwatch.GetElapsedTime(batchStarted);
                    using var timeout = new CancellationTokenSource(remaining > TimeSpan.Zero ? remaining : TimeSpan.Zero);

                    try
                    {
                        more = await reader.WaitToReadAsync(timeout.Token).ConfigureAwait(false);
                    }
                    catch (OperationCanceledException)
                    {
                        await FlushAsync().ConfigureAwait(false);
                        continue;
                    }
                }

                if (!more)
                    break;

                while (reader.TryRead(out var item))
                {
                    if (_batched == 0)
                        batchStarted = Stopwatch.GetTimestamp();

                    await OnDequeuedFromBatch(item).ConfigureAwait(false);
                    _batched++;

                    if (_batched >= _options.BatchSize)
                        await FlushAsync().ConfigureAwait(false);
                }
            }

            await FlushAsync().ConfigureAwait(false);
        }

        private async Task FlushAsync()
        {
            if (_batched == 0)
                return;

            try
            {
                await PerformBatch().ConfigureAwait(false);
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Batch of {Count} items failed", _batched);
            }

            _batched = 0;
        }
    }
}
