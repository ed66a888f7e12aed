/*
 * Gives one consumer a view of a shared transport: writes go to the transport writer passed in,
 * while reads come from the consumer's own channel, whose writer is exposed only internally as
 * Writer. An optional filter decides which elements the channel accepts. Tick runs the registered
 * heartbeat callbacks, and Dispose clears them and completes the Completed task once.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Channels;
using SyveVik.Devices.Abstractions.Connections.Features;

namespace SyveVik.Devices.Utility.Pipelines.DataFlow;

public class RentedChannel<T> : IChannelOwner<T>
{
    private static readonly object DisposedSentinel = new();
    private readonly System.Threading.Channels.Channel<T> _channel;
    private readonly List<(Action<object> action, object state)> _heartbeatHandlers;
    private readonly object _heartbeatLock;
    private readonly System.Func<T, bool>? _subscriptionFilter;
    private readonly System.Threading.Tasks.TaskCompletionSource<object> _tcs;
    /// <summary>
    /// Null until the first Dispose, then DisposedSentinel; the swap is atomic.
    /// </summary>
    private object? _disposed;

    public int Id { get; }

    public System.Threading.Tasks.Task Completed => _tcs.Task;

    internal System.Threading.Channels.ChannelWriter<T> Writer { get; }

    public RentedChannel(System.Threading.Channels.ChannelWriter<T> transportWriter, System.Threading.Channels.Channel<T> channel, int id, Func<T, bool>? subscriptionFilter = null)
    {
        _heartbeatHandlers = new List<(Action<object> action, object state)>();
        _heartbeatLock = new object();
        _disposed = null;
        Id = id;
        Output = transportWriter;
        System.Diagnostics.Trace.WriteLine($"Channel {id} Output is {Output.GetHashCode()}");
        Input = channel.Reader;
        Writer = channel.Writer;
        _channel = channel;
        _subscriptionFilter = subscriptionFilter;

        _tcs = new System.Threading.Tasks.TaskCompletionSource<object>();
    }

    public void Dispose()
    {
        // First call to Dispose captures the DisposedSentinel
        // subsequent calls check on the DisposedSentinel and won't execute
        if (Interlocked.CompareExchange(ref _disposed, DisposedSentinel, null) is null)
        {
            lock (_heartbeatLock)
                _heartbeatHandlers.Clear();

            // Reached only once, so SetResult, which throws on an already completed task, is not
            // called twice.
            _tcs.SetResult(true);
        }
    }

    internal void Tick()
    {
        // Callbacks run under the lock, so OnHeartbeat and Dispose wait until all of them return.
        lock (_heartbeatLock) 
            foreach (var (action, state) in _heartbeatHandlers) 
                action(state);
    }

    /// <summary>
    /// Without a filter, every element is accepted.
    /// </summary>
    public bool WillAccept(T element) =>
        _subscriptionFilter?.Invoke(element) ?? true;

    public System.Threading.Channels.ChannelWriter<T> Output { get; }

    public System.Threading.Channels.ChannelReader<T> Input { get; }

    public void OnHeartbeat(Action<object> action, object state)
    {
        lock (_heartbeatLock)
            _heartbeatHandlers.Add((action, state));
    }
}
