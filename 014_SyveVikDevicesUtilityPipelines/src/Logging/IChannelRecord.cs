using System.Collections;
using System.Collections.Generic;
using System.IO.Pipelines;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    /// <summary>
    /// Snapshot of one logged channel. Its bytes are readable from ChannelData, and each write's
    /// UTC ticks, stream offset and length are queued in order.
    /// </summary>
    public interface IChannelRecord
    {
        string                               ChannelName         { get; }
        IDictionary<string, string>          Metadata            { get; }
        PipeReader                           ChannelData         { get; }
        long                                 Length              { get; }
        Queue<(long timeUtc, long index, long length)> StreamIndices { get; }
    }
}
