/*
 * Connects logging scopes to uploads. A caller gets one scope per id and asks it for a
 * ChannelLogger per channel and direction. Each logger gets its own pipe and a background task
 * that reads the pipe and passes the bytes to the ITrafficUploader in batches of at most
 * BatchLimit bytes. Disposing a scope cancels its token, which aborts its loggers. It then waits
 * for their tasks, settles the scope's Completion and drops the scope from the factory's map.
 * StopAsync waits on Completion of every scope still in that map.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    /// <summary>
    /// Hands out one ChannelLoggerScope per scope id until that scope is disposed and, as a hosted
    /// service, waits at stop for every scope to finish. When disabled, creating a scope throws,
    /// and start and stop do nothing.
    /// </summary>
    public class ChannelLoggerFactory : IChannelLoggerFactory, IHostedService
    {
        public ILogger Logger { get; }
        private readonly ITrafficUploader _uploader;
        public bool Enabled => _options.Enabled;
        private readonly ChannelLoggerFactoryOptions _options;

        public ChannelLoggerFactory(ILogger<ChannelLoggerFactory> logger, IOptions<ChannelLoggerFactoryOptions> options, ITrafficUploader uploader)
        {
            Logger = logger;
            _uploader = uploader;
            _options = options.Value;
        }

        /// <summary>
        /// Live scopes keyed by scope id. Entries leave only through the scope's DisposeAsync.
        /// </summary>
        private readonly ConcurrentDictionary<string, ChannelLoggerScope> _trafficLoggers = new ConcurrentDictionary<string, ChannelLoggerScope>();

        public IChannelLoggerScope CreateChannelLoggerScope(string scopeId)
        {
            if (!Enabled) throw new InvalidOperationException("Channel Logging is disabled");
            // The same scope id yields the same scope until it is disposed. The value factory may run
            // more than once under contention, but only one scope is kept.
            return _trafficLoggers.GetOrAdd(scopeId, s => new ChannelLoggerScope(this, s, _uploader, Logger, _options));
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            if (!Enabled)
            {
                Logger.LogInformation($"Channel Logging is disabled.");
                return Task.CompletedTask;
            }
            Logger.LogInformation("ChannelLoggerFactory has started");
            return Task.CompletedTask;
        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            if (!Enabled)
            {
                return;
            }

            Logger.LogInformation("ChannelLoggerFactory is stopping");
            // A scope that never created a logger reports a completed task. Any other scope holds
            // stop until it is disposed, because the stop token is not used while waiting.
            await Task.WhenAll(_trafficLoggers.Select(e => e.Value.Completion));
            Logger.LogInformation("ChannelLoggerFactory has stopped");
        }

        /// <summary>
        /// Owns the cancellation source shared by all its loggers, the names used for LogNames, and
        /// the completion source the factory waits on at stop.
        /// </summary>
        internal class ChannelLoggerScope : IChannelLoggerScope, IAsyncDisposable
        {
            private readonly ChannelLoggerFactory _factory;
            private readonly ITrafficUploader _uploader;
            private readonly ChannelLoggerFactoryOptions _options;
            /// <summary>
            /// Maps a full logger name to the uploader's file name and URI for that name.
            /// </summary>
            private readonly Func<string, (string fileName, string uri)> _storageNameFactory;
            private readonly object _tcsLock = new object();
            /// <summary>
            /// Created on the first CreateChannelLogger, so a scope with no loggers reports
            /// Completion as already done. Asynchronous continuations keep DisposeAsync from
            /// running StopAsync's continuation inline.
            /// </summary>
            private TaskCompletionSource<object> _tcs = null;
            private readonly CancellationTokenSource _cts = new CancellationTokenSource();
            private readonly Dictionary<string, string> _scopeMetadata = new Dictionary<string, string>();
            private readonly List<string> _loggerNames = new List<string>();

            internal ConcurrentDictionary<ChannelLogger, Task> Loggers { get; } = new ConcurrentDictionary<ChannelLogger, Task>();

            public ChannelLoggerScope(ChannelLoggerFactory factory, string scope, ITrafficUploader uploader, ILogger logger, ChannelLoggerFactoryOptions options)
            {
                _factory = factory;
                _uploader = uploader;
                _options = options;
                _storageNameFactory = (s) => (_uploader.CreateFileName(s), _uploader.GetFileUri(s));
                Scope = scope;
                Logger = logger;
            }

            public CancellationToken Token => _cts.Token;
            public string Scope { get; }
            public ILogger Logger { get; }
            public Task Completion => _tcs?.Task ?? Task.CompletedTask;

            /// <summary>
            /// The first value for a key wins; a later set with the same key returns false and
            /// keeps the old value.
            /// </summary>
            public bool TrySetScopeMetadata(string key, string value)
            {
                lock (_scopeMetadata)
                {
                    return _scopeMetadata.TryAdd(key, value);
                }
            }

            public bool TryGetScopeMetadata(string key, out string value)
            {
                lock (_scopeMetadata)
                {
                    return _scopeMetadata.TryGetValue(key, out value);
                }
            }

            public IEnumerable<KeyValuePair<string, string>> ScopeMetadata
            {
                get
                {
                    lock (_scopeMetadata)
                    {
                        return _scopeMetadata.ToArray();
                    }
                }
            }
            public IEnumerable<(string fileName, string uri)> LogNames
            {
                get
                {
                    lock (_loggerNames)
                    {
                        // The names are copied under the lock; Select is deferred, so the uploader
                        // is called when the caller enumerates, after this lock is released.
                        return _loggerNames.ToArray().Select(l => _storageNameFactory(l));
                    }
                }
            }

            public IChannelLogger CreateChannelLogger(string channelId, ChannelDirection direction)
            {
                // Double-checked under the lock, so concurrent first calls create only one
                // completion source.
                if (_tcs == null)
                {
                    lock (_tcsLock)
                    {
                        if (_tcs == null)
                        {
                            _tcs = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
                        }
                    }
                }

                var pipe = new Pipe(PipeOptions.Default);
                // Passing the scope token means that cancelling the scope aborts this logger.
                var logger = new ChannelLogger(Scope, channelId, direction, pipe, Token);

                // ProcessLogger starts at once and runs until the logger's writer completes. Its
                // task is stored so DisposeAsync can wait for it.
                var task = ProcessLogger(logger);

                if (!Loggers.TryAdd(logger, task))
                {
                    throw new Exception("Failed to add ChannelLogger to scope");
                }
                lock (_loggerNames)
                {
                    // Names are never removed, so LogNames lists every logger the scope has
                    // created, including those whose upload has ended.
                    _loggerNames.Add(logger.GetFullLogName());
                }
                return logger;
            }

            public async ValueTask DisposeAsync()
            {
                // Cancelling aborts every logger and completes its pipe writer; the scope is
                // complete once every logger has uploaded what it had.
                _cts.Cancel();
                await Task.WhenAll(Loggers.Values);
                _tcs?.TrySetResult(null);
                // The factory forgets the ended scope, so its id gets a new scope next time.
                _factory._trafficLoggers.TryRemove(new KeyValuePair<string, ChannelLoggerScope>(Scope, this));
            }

            private async Task ProcessLogger(ChannelLogger logger)
            {
                // Batch numbers run on across every read of this logger, starting at 0.
                int batchCount = 0;
                PipeReader loggedReader = logger.LoggedTrafficReader;
                // Runs until the logger's writer completes (abort or cancellation), after the
                // last data has been uploaded.
                while (true)
                {
                    ValueTask<ReadResult> rr = loggedReader.ReadAsync();
                    ReadResult result;
                    if (!rr.IsCompleted)
                    {
                        result = await rr;
                    }
                    else
                    {
                        result = rr.Result;
                    }

                    // A cancelled read returns without advancing the reader.
                    if (result.IsCanceled) return;

                    // The buffer holds raw header and payload bytes. Batches are cut by byte count
                    // only, so a batch can split a record.
                    ReadOnlySequence<byte> buffer = result.Buffer;

                    // Assumes a positive limit, since the slicing loop advances by it.
                    long batchLimit = _options.BatchLimit;
                    if (buffer.Length > batchLimit)
                    {
                        try
                        {
                            long read = 0;
                            // Example with limit 8192 and a 20000-byte buffer: the loop uploads
                            // batches at offsets 0 and 8192. It then stops, because 16384 + 8192
                            // is not below 20000, and the tail at offset 16384 goes as one batch
                            // of 3616 bytes.
                            while (read + batchLimit < buffer.Length)
                            {
                                var uploadSequence = buffer.Slice(read, batchLimit);

                                // The offset passed is relative to the start of this buffer, not
                                // to the whole log.
                                bool passed = await _uploader.Upload(logger, batchCount, read, uploadSequence);
                                // A failed upload produces a warning only when the uploader flags
                                // the transport. Otherwise it is silent.
                                if (!passed && _uploader.FlagTransportAsBad)
                                {
                                    Logger.LogWarning($"{logger.GetFullLogName()} batch {batchCount} flagged as bad.");
                                }
                                read += batchLimit;
                                batchCount++;
                                logger.IncrementBatchCount();
                            }
                            {
                                var uploadSequence = buffer.Slice(read, buffer.Length - read);
                                bool passed = await _uploader.Upload(logger, batchCount, read, uploadSequence);
                                if (!passed && _uploader.FlagTransportAsBad)
                                {
                                    Logger.LogWarning($"{logger.GetFullLogName()} batch {batchCount} flagged as bad.");
                                }
                                batchCount++;
                                logger.IncrementBatchCount();
                            }
                        }
                        catch (Exception ex)
                        {
                            // An exception skips the rest of this buffer's batches. The buffer is
                            // still consumed below, so those bytes are not uploaded again.
                            Logger.LogError(ex, $"Failed to upload batch for channel {logger.GetFullLogName()}");
                        }
                    }
                    else
                    {
                        try
                        {
                            // A buffer at or under the limit goes as one batch at offset 0. This
                            // includes an empty buffer left when the writer completes with nothing
                            // pending.
                            bool passed = await _uploader.Upload(logger, batchCount, 0L, buffer);
                            if (!passed && _uploader.FlagTransportAsBad)
                            {
                                Logger.LogWarning($"{logger.GetFullLogName()} batch {batchCount} flagged as bad.");
                            }
                            batchCount++;
                            logger.IncrementBatchCount();
                        }
                        catch (Exception ex)
                        {
                            Logger.LogError(ex, $"Failed to upload batch for channel {logger.GetFullLogName()}");
                        }
                    }

                    // Consumes the whole buffer, so the next read sees only new data.
                    loggedReader.AdvanceTo(buffer.End);
                    // Stops after handling the final buffer the completed writer left.
                    if (result.IsCompleted) break;
                }
                return;
            }
        }
    }
}
