/*
 * Matches incoming elements to outstanding requests on a duplex channel and forwards the channel
 * members to the wrapped owner. Callers register operations with PostElement, and subclasses feed
 * each received element to CheckResponse, which completes every pending operation that accepts it.
 * Tick fails expired operations with a TimeoutException. These paths and RemoveItem share one lock
 * over the pending list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.Utility.Pipelines.DataFlow;

namespace SyveVik.Devices.Utility.Pipelines.Channels;

public abstract class ChannelOperationsManager<T> : IDuplexChannel<T>, IConnectionHeartbeatFeature
{
    private readonly object _validationLock = new();
    /// <summary>
    /// Guarded by _validationLock; holds operations awaiting a response or a timeout.
    /// </summary>
    private readonly List<ChannelOperation<T>> _pendingOperations = new();
    private readonly IChannelOwner<T> _channel;
    protected readonly IChannelOwner<T> _channelSource;

    protected ChannelOperationsManager(IChannelOwner<T> channel)
    {
        _channel = channel;
        _channelSource = channel;
    }

    public abstract ObjectConfigurationBuilder<T> ElementFactory { get; protected set; }

    protected abstract void OnCreated();
    public abstract void OnCompleted();
    public System.Threading.Channels.ChannelWriter<T> Output => _channelSource.Output;

    public System.Threading.Channels.ChannelReader<T> Input => _channelSource.Input;
    public int Id => _channelSource.Id;

    public System.Threading.Tasks.Task Completed => _channelSource.Completed;

    public void Dispose()
    {
        _channelSource.Dispose();
    }

    protected void CheckResponse(T element)
    {
        // Iterates a ToList snapshot because entries are removed during the loop, which a live
        // List enumerator would reject. One element can complete several operations if each of
        // them validates it.
        lock (_validationLock)
            foreach (var operation in _pendingOperations.ToList())
                if (operation.IsCompleted)
                {
                    // remove it from the pending list
                    _pendingOperations.Remove(operation);
                }
                else if (operation.ValidateResponse(element))
                {
                    _pendingOperations.Remove(operation);
                    operation.TrySetResult(element);
                }
    }

    protected void PostElement(ChannelOperation<T> element)
    {
        lock (_validationLock)
            _pendingOperations.Add(element);
    }

    public void RemoveItem(ChannelOperation<T> item)
    {
        lock (_validationLock)
            _pendingOperations.Remove(item);
    }

    public void Tick(DateTimeOffset utcTick)
    {
        lock (_validationLock)
            foreach (var operation in _pendingOperations.ToList())
                if (operation.HasTimedOut(utcTick))
                {
                    operation.TrySetException(new TimeoutException());
                    // RemoveItem takes the same lock again; Monitor locks are reentrant on the
                    // same thread, so this does not block.
                    RemoveItem(operation);
                }
    }

    public void OnHeartbeat(Action<object> action, object state)
    {
        _channel.OnHeartbeat(action, state);
    }
}
