/*
 * A shared logger that accepts every call and records nothing. Writes complete at once, metadata
 * stays empty, and its reader belongs to a pipe whose writer is already complete, so consumers see
 * the end of data immediately. The private constructor leaves Instance as the only object.
 */
using System;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public class NullChannelLogger : IChannelLogger, IDisposable
    {
        /// <summary>
        /// IncrementRead leaves this field alone, so BytesLogged stays 0 unless the public field is
        /// set directly.
        /// </summary>
        public long _read = 0;
        private NullChannelLogger()
        { }

        public long BytesLogged => _read;

        public void IncrementRead(long read) { }

        public void IncrementBatchCount() { }

        public int BatchCount { get; }

        public static NullChannelLogger Instance { get; }

        static NullChannelLogger()
        {
            Pipe nullPipe = new Pipe();
            PipeReader nullPipeReader = nullPipe.Reader;
            // The one shared reader has its writer completed at once, so it never
            // carries data.
            nullPipe.Writer.Complete();
            // Must be assigned before Instance is built, because the instance initializer of
            // LoggedTrafficReader copies this field.
            _nullPipeReader = nullPipeReader;
            Instance = new NullChannelLogger();
        }

        public string ConnectionId { get; } = "Null";
        public string ChannelId { get; } = "Null";
        public ChannelDirection Direction { get; } = ChannelDirection.None;

        private static readonly List<KeyValuePair<string, string>> _emptyMetadata = new List<KeyValuePair<string, string>>();
        public IEnumerable<KeyValuePair<string, string>> Metadata { get; } = _emptyMetadata;

        private static readonly PipeReader _nullPipeReader;
        public PipeReader LoggedTrafficReader { get; } = _nullPipeReader;

        public CancellationToken Token { get; } = CancellationToken.None;

        public void Dispose() { }

        public void AddOrUpdateMetadata(string key, string value) { }

        public bool TryGetMetadata(string key, out string value)
        {
            value = null;
            return false;
        }

        public ValueTask WriteAsync(ReadOnlyMemory<byte> data) { return default; }

        public ValueTask WriteAsync(ReadOnlySequence<byte> sequence) { return default; }

        public string GetFullLogName()
        {
            return "Null Channel Logger";
        }
    }
}
