/*
 * ChannelDirection tags a logged channel as upstream, downstream or neither. IChannelLogger is a
 * disposable per-channel logger identified by connection and channel id: it takes traffic through
 * async writes of memory or sequences, has counters for bytes logged and batches with increment
 * calls, holds string metadata, and exposes the logged bytes through a PipeReader together with a
 * cancellation token and its full log name.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public enum ChannelDirection
    {
        None,
        Upstream,
        Downstream
    }
    public interface IChannelLogger : IDisposable
    {
        string             ConnectionId       { get; }            
        string             ChannelId          { get; }
        ChannelDirection   Direction          { get; }
        long               BytesLogged        { get; }
        void               IncrementRead(long read);
        void               IncrementBatchCount();
        int                BatchCount         { get; }
        IEnumerable<KeyValuePair<string, string>>  Metadata          { get; }
        void               AddOrUpdateMetadata(string key, string value);
        bool               TryGetMetadata(string key, out string value);
        ValueTask          WriteAsync(ReadOnlyMemory<byte> data); 
        ValueTask          WriteAsync(ReadOnlySequence<byte> sequence);
        PipeReader         LoggedTrafficReader { get; }
        CancellationToken  Token { get; }
        string GetFullLogName();
    }
}
