/*
 * Turns the traffic of one channel into framed records on a pipe. Each write puts a fixed-size
 * TrafficEntry header (UTC ticks, running payload offset, payload length) into the pipe, follows
 * it with the payload bytes, and flushes. Whoever holds LoggedTrafficReader consumes the records;
 * ChannelLoggerFactory's scope reads them and uploads them in batches. Abort, Dispose or
 * cancelling the constructor token completes the writer. After that, writes throw and the reader
 * drains to its end. Metadata is a dictionary guarded by a lock and handed out only as copies.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public class ChannelLogger : IChannelLogger, IDisposable
    {
        /// <summary>
        /// Bumped with Interlocked because the upload task updates it apart from the threads that
        /// read it.
        /// </summary>
        private int _batchCount;
        private long _bytesLogged;
        private readonly string _fullName;
        private readonly Pipe _pipe;
        private readonly CancellationTokenRegistration _ctr;
        private readonly object _syncLock = new object();
        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();
        private bool _aborted = false;
        private readonly object _abortLock = new object();
        /// <summary>
        /// Running count of payload bytes, with header bytes excluded. Each header stores the value
        /// from before its own write: writes of 10 bytes and then 5 bytes carry Index 0 and Index
        /// 10.
        /// </summary>
        private long _writeIndex = 0L;

        public int BatchCount => _batchCount;

        public void IncrementBatchCount()
        {
            Interlocked.Increment(ref _batchCount);
        }

        public long BytesLogged => _bytesLogged;

        public void IncrementRead(long read)
        {
            Interlocked.Add(ref _bytesLogged, read);
        }

        public string ChannelId { get; }
        public string ConnectionId { get; }
        public ChannelDirection Direction { get; }

        public IEnumerable<KeyValuePair<string, string>> Metadata
        {
            get
            {
                IEnumerable<KeyValuePair<string, string>> list = null;
                lock (_syncLock)
                {
                    // The copy is taken under the lock, so callers can enumerate it while other
                    // threads add keys.
                    list = _metadata.ToList();
                }
                return list;
            }
        }

        /// <summary>
        /// The last value set for a key wins.
        /// </summary>
        public void AddOrUpdateMetadata(string key, string value)
        {
            lock (_syncLock)
            {
                if (_metadata.ContainsKey(key))
                {
                    _metadata[key] = value;
                }
                else
                {
                    _metadata.Add(key, value);
                }
            }
        }

        public bool TryGetMetadata(string key, out string value)
        {
            lock (_syncLock)
            {
                value = null;
                if (!_metadata.ContainsKey(key)) return false;
                value = _metadata[key];
                return true;
            }
        }

        public string GetFullLogName() => _fullName;

        public PipeReader LoggedTrafficReader => _pipe.Reader;

        protected PipeWriter Writer => _pipe.Writer;

        /// <summary>
        /// Byte size of the header struct in memory. MemoryMarshal writes the struct's raw bytes,
        /// so the reader must decode with this same layout.
        /// </summary>
        protected static int SizeOfTrafficEntry = Unsafe.SizeOf<TrafficEntry>();

        public CancellationToken Token { get; }

        public void Abort()
        {
            if (_aborted) return;
            lock (_abortLock)
            {
                _aborted = true;
                // Completing the writer ends the reader's loop once it has read everything already
                // flushed.
                _pipe.Writer.Complete();
            }
        }

        public void Dispose()
        {
            Abort();
            // Dispose aborts first, then releases the token registration.
            _ctr.Dispose();
        }

        public ChannelLogger(string connectionId, string channelId, ChannelDirection direction, Pipe pipe, CancellationToken token)
        {
            // Example: connection "c1", channel "ch", direction None gives "c1.ch.None".
            // ChannelLoggerScope lists loggers under this name.
            _fullName = $"{connectionId}.{channelId}.{direction.ToString()}";
            ConnectionId = connectionId;
            ChannelId = channelId;
            Direction = direction;
            Token = token;
            _pipe = pipe;
            // Cancelling the token aborts this logger, at once if it is already cancelled; Dispose
            // releases the registration.
            _ctr = token.Register(c => ((ChannelLogger)c).Abort(), this);
        }

        public async ValueTask WriteAsync(ReadOnlyMemory<byte> data)
        {
            // Writes after Abort, Dispose or cancellation fail here rather than on the completed
            // pipe.
            if (_aborted) throw new InvalidOperationException("Attempted to write after ChannelLogger has been aborted");

            var date = DateTimeOffset.UtcNow;
            // Write Traffic Entry
            var entry = new TrafficEntry
            {
                UtcTicks = date.UtcTicks,
                Index = _writeIndex,
                Length = data.Length,
            };
            // The header is written first and the payload second, so each record is a header
            // followed by exactly Length bytes.
            var span = Writer.GetSpan(SizeOfTrafficEntry);
            MemoryMarshal.Write(span, ref entry);
            Writer.Advance(SizeOfTrafficEntry);

            // Write Traffic
            var memory = Writer.GetMemory(data.Length);
            data.Span.CopyTo(memory.Span);
            Writer.Advance(data.Length);

            // The flush can wait once unread data passes the default pipe's pause threshold, which
            // ties writers to the upload speed. The await is skipped when the flush finished at
            // once.
            ValueTask<FlushResult> flushResult = Writer.FlushAsync();
            if (!flushResult.IsCompleted)
            {
                await flushResult;
            }
            // Advanced only after the flush, so the next header's Index equals this Index plus
            // Length.
            _writeIndex += data.Length;
        }

        public async ValueTask WriteAsync(ReadOnlySequence<byte> sequence)
        {
            if (_aborted) throw new InvalidOperationException("Attempted to write after ChannelLogger has been aborted");

            var date = DateTimeOffset.UtcNow;
            // Write Traffic Entry
            var entry = new TrafficEntry
            {
                UtcTicks = date.UtcTicks,
                Index = _writeIndex,
                Length = sequence.Length,
            };
            var span = Writer.GetSpan(SizeOfTrafficEntry);
            MemoryMarshal.Write(span, ref entry);
            Writer.Advance(SizeOfTrafficEntry);

            // Copies each segment in turn, so the payload stays contiguous behind the single
            // header, whose Length is the whole sequence length.
            foreach (var buffer in sequence)
            {
                // Write Traffic
                var memory = Writer.GetMemory(buffer.Length);
                buffer.Span.CopyTo(memory.Span);
                Writer.Advance(buffer.Length);
            }

            ValueTask<FlushResult> flushResult = Writer.FlushAsync();
            if (!flushResult.IsCompleted)
            {
                await flushResult;
            }
            _writeIndex += sequence.Length;
        }
    }
}
