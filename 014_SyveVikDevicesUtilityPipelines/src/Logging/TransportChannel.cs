/*
 * Records one named stream of bytes for a TransportLogger. Each WriteData appends the bytes to a
 * pipe that never pauses its writer and queues a (UTC ticks, starting offset, length) entry. Both
 * happen under one lock, so the queue matches the order of data in the pipe. A record handler
 * reads the pipe, the index queue, metadata and total length through IChannelRecord. RentChannel
 * marks the channel as leased, and Dispose hands it back to its logger, which clears the mark.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public class TransportChannel : ITransportChannel, IDisposable, IChannelRecord
    {
        string IChannelRecord.ChannelName => Name;
        PipeReader IChannelRecord.ChannelData => _pipe.Reader;
        IDictionary<string, string> IChannelRecord.Metadata => _channelMetadata;
        long IChannelRecord.Length => _index;
        Queue<(long timeUtc, long index, long length)> IChannelRecord.StreamIndices => _streamIndices;

        /// <summary>
        /// Holds the owning logger's lease object while rented and null once returned.
        /// TransportLogger checks it by reference when it is disposed.
        /// </summary>
        internal object Leased = null;
        private readonly TransportLogger _logger;
        private readonly Dictionary<string, string> _channelMetadata = new Dictionary<string, string>();
        private readonly Queue<(long timeUtc, long index, long length)> _streamIndices = new Queue<(long timeUtc, long index, long length)>();
        private readonly object _sync = new object();
        private long _index = 0L;
        private readonly Pipe _pipe;

        public TransportChannel(TransportLogger logger, string name)
        {
            _logger = logger;
            // Thresholds of 0 turn off writer pausing, so flushes do not wait for a reader and the
            // pipe keeps all data until it is read.
            _pipe = new Pipe(new PipeOptions(pauseWriterThreshold: 0, resumeWriterThreshold: 0));
            Name = name;
        }

        /// <summary>
        /// Returns the channel instead of releasing it, so the pipe and its data stay available to
        /// the record handler.
        /// </summary>
        public void Dispose()
        {
            _logger.Return(this);
        }

        public string Name { get; }
        public long Index => _index;

        public void SetMetadata(string key, string value)
        {
            lock (_sync)
            {
                if (!_channelMetadata.TryAdd(key, value))
                {
                    _channelMetadata[key] = value;
                }
            }
        }

        /// <summary>
        /// A missing key gives an empty string, not null.
        /// </summary>
        public string GetMetadata(string key)
        {
            lock (_sync)
            {
                if (!_channelMetadata.TryGetValue(key, out var value))
                {
                    value = String.Empty;
                }
                return value;
            }
        }

        public IEnumerable<KeyValuePair<string, string>> Metadata
        {
            get
            {
                lock (_sync)
                {
                    // Returns the live dictionary rather than a copy, so later SetMetadata calls
                    // show through it.
                    return _channelMetadata;
                }
            }
        }

        public void WriteData(ReadOnlySpan<byte> data)
        {
            lock (_sync)
            {
                // Example: writes of 4 and then 6 bytes queue (t1, 0, 4) and (t2, 4, 6) and leave
                // Index at 10.
                var index = Interlocked.Read(ref _index);
                var time = DateTimeOffset.UtcNow.Ticks;
                _streamIndices.Enqueue((time, index, data.Length));
                Interlocked.Add(ref _index, data.Length);
                _pipe.Writer.Write(data);
                var flush = _pipe.Writer.FlushAsync();
                if (!flush.IsCompleted)
                {
                    // Blocks while holding the lock, but only when the flush did not finish at
                    // once.
                    flush.AsTask().GetAwaiter().GetResult();
                }
            }
        }

        public void WriteData(ReadOnlySequence<byte> buffers)
        {
            lock (_sync)
            {
                var index = Interlocked.Read(ref _index);
                var time = DateTimeOffset.UtcNow.Ticks;
                _streamIndices.Enqueue((time, index, buffers.Length));
                foreach (var buffer in buffers)
                {
                    // Advancing per segment leaves the index at the old value plus the sequence
                    // length, which matches the queued entry.
                    Interlocked.Add(ref _index, buffer.Length);
                    _pipe.Writer.Write(buffer.Span);
                }
                var flush = _pipe.Writer.FlushAsync();
                if (!flush.IsCompleted)
                {
                    flush.AsTask().GetAwaiter().GetResult();
                }
            }
        }
    }
}
