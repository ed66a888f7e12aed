/*
 * Groups named TransportChannels under one transport id with their own metadata. Channels are
 * rented by name, reused on later rents, and returned by disposing them. Disposing the logger
 * settles Completion: faulted if any channel is still rented, successful otherwise. A record
 * handler, whether set before or after that point, receives the logger and an array of its
 * channels once Completion is settled. TransportLoggerFactoryBase also waits on Completion.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public class TransportLogger : ITransportLogger, IDisposable, ITransportRecord
    {
        string ITransportRecord.TransportId => Id;
        IDictionary<string, string> ITransportRecord.Metadata => _metadata;

        public string Id { get; }
        private IEnumerable<KeyValuePair<string, string>> Metadata => _metadata;

        public void SetMetadata(string key, string value)
        {
            if (!_metadata.TryAdd(key, value))
            {
                _metadata[key] = value;
            }
        }

        public string GetMetadata(string key)
        {
            if (_metadata.TryGetValue(key, out var value))
            {
                return value;
            }
            return String.Empty;
        }

        /// <summary>
        /// Its identity alone marks channels rented from this logger.
        /// </summary>
        private readonly object _leaseLock = new object();
        /// <summary>
        /// Settled by Dispose. A second Dispose throws, because the completion source accepts only
        /// one outcome.
        /// </summary>
        internal readonly TaskCompletionSource<object> Completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly ConcurrentDictionary<string, TransportChannel> _channels = new ConcurrentDictionary<string, TransportChannel>();
        private readonly Dictionary<string, string> _metadata = new Dictionary<string, string>();

        public TransportLogger(string id)
        {
            Id = id;
        }

        public void Dispose()
        {
            if (_channels.Any(c => c.Value.Leased == _leaseLock))
            {
                Completion.SetException(new Exception("TransportLogger disposal encounter channels still under lease"));
            }
            else
            {
                Completion.SetResult(true);
            }
        }

        internal void Return(TransportChannel channel)
        {
            Interlocked.Exchange(ref channel.Leased, null);
        }

        public ITransportChannel RentChannel(string name)
        {
            // The same name returns the same channel even when it is already leased, and the lease
            // mark is set again.
            var channel = _channels.GetOrAdd(name, CreateChannel);
            Interlocked.Exchange(ref channel.Leased, _leaseLock);
            return channel;
        }

        public void SetChannelMetadata(string channelName, string key, string value)
        {
            if (_channels.TryGetValue(channelName, out var channel))
            {
                channel.SetMetadata(key, value);
            }
        }
        public string GetChannelMetadata(string channelName, string key)
        {
            if (_channels.TryGetValue(channelName, out var channel))
            {
                return channel.GetMetadata(key);
            }
            // An unknown channel gives null, unlike a missing key on a known channel, which gives
            // an empty string.
            return null;
        }

        public void SetRecordHandler(ITransportRecordHandler handler)
        {
            if (Completion.Task.IsCompleted)
            {
                // Completion is already settled, so the handler runs on this thread now and its
                // returned task is not awaited.
                handler.ProcessTrafficChannel(this, _channels.Select(c => (IChannelRecord)c.Value).ToArray());
            }
            else
            {
                // ContinueWith with default options also runs after a faulted Completion. The
                // channel array is built when the continuation runs, so it includes channels added
                // before that moment.
                _ = Completion.Task.ContinueWith(async t => await handler.ProcessTrafficChannel(this, _channels.Select(c => (IChannelRecord)c.Value).ToArray()));
            }
        }

        private TransportChannel CreateChannel(string name)
        {
            return new TransportChannel(this, name);
        }
    }
}
