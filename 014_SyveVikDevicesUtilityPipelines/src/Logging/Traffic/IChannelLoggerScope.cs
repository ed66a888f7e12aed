using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    /// <summary>
    /// Groups channel loggers under one scope id and is disposed asynchronously. Completion and
    /// Token mark its lifetime, and LogNames gives the uploader's file name and URI of each channel log.
    /// </summary>
    public interface IChannelLoggerScope : IAsyncDisposable
    {
        string Scope      { get; }
        CancellationToken  Token { get; }
        Task Completion { get; }
        bool                            TrySetScopeMetadata(string key, string value);
        bool                            TryGetScopeMetadata(string key, out string value);
        IEnumerable<KeyValuePair<string, string>> ScopeMetadata { get; }
        IEnumerable<(string fileName, string uri)> LogNames { get; }
        IChannelLogger CreateChannelLogger(string channelId, ChannelDirection direction);

    }
}
