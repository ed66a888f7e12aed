using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.Utility.Pipelines.DataFlow;
using SyveVik.Devices.Utility.Pipelines.Exceptions;

namespace SyveVik.Devices.Utility.Pipelines
{
    /// <summary>
    /// Turns the bytes of an installed connection into elements of <typeparamref name="T"/> and
    /// back. The receive pump reads frames from the connection's transport, hands each element to
    /// the OnReceived handlers, to <see cref="ReceiveChannel"/> and to every rented channel that
    /// accepts it; the transmit pump frames what rented channels write and sends it. The pumps
    /// start moving data only once <see cref="ReleasePumps"/> is called, so that every handler
    /// and subscriber is in place before the first element. Features, items, id and logger are
    /// those of the installed connection.
    /// </summary>
    public abstract class BufferedTransport<T> : ConnectionContext, IConnectionHeartbeatFeature
    {
        protected PipeExceptionHandlers _pipeExceptionHandlers;
        protected ILogger _logger = NullLogger.Instance;

        private ConnectionContext _context;
        private readonly IFeatureCollection _features = new FeatureCollection();
        private IDictionary<object, object> _items = new Dictionary<object, object>();
        private string _connectionId;

        private readonly Channel<T> _receiveChannel = Channel.CreateUnbounded<T>();
        private readonly Channel<T> _transmitChannel = Channel.CreateUnbounded<T>();
        private readonly List<RentedChannel<T>> _rentedChannels = new List<RentedChannel<T>>();
        private readonly List<(Action<object, T> action, object state)> _receivedHandlers = new List<(Action<object, T>, object)>();
        private readonly List<(Action<object, T> action, object state)> _transmitHandlers = new List<(Action<object, T>, object)>();
        private readonly List<(Action<object> action, object state)> _heartbeatHandlers = new List<(Action<object>, object)>();
        private readonly TaskCompletionSource<object> _pumpsReleased = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
        private readonly CancellationTokenSource _inputComplete = new CancellationTokenSource();
        private readonly CancellationTokenSource _aborted = new CancellationTokenSource();
        private readonly ChannelStats _stats = new ChannelStats();
        private CancellationTokenSource _joint;
        private int _nextChannelId;

        /// <summary>
        /// Creates the transport; <paramref name="pipeExceptionHandlers"/> defaults to a copy of
        /// <see cref="PipeExceptionHandlers.Default"/>'s rule for incomplete frames.
        /// </summary>
        protected BufferedTransport(PipeExceptionHandlers pipeExceptionHandlers = null)
        {
            _pipeExceptionHandlers = pipeExceptionHandlers ??
                new PipeExceptionHandlers().Add<AwaitingMoreDataException>(resetToStart: true, log: false, throwException: false);
        }

        /// <summary>
        /// Reads one frame from the start of <paramref name="readableBuffer"/>, as
        /// <see cref="Framing.IFrameReader{T}.ReadFrame"/> does.
        /// </summary>
        protected abstract bool ReadFrame(ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed,
            out SequencePosition examined, ref T element, out Exception ex);

        /// <summary>
        /// Writes <paramref name="element"/> as one frame, as <see cref="Framing.IFrameWriter{T}.WriteFrame"/> does.
        /// </summary>
        protected abstract int WriteFrame(T element, IBufferWriter<byte> writer);

        #region Connection

        /// <inheritdoc />
        public override string ConnectionId
        {
            get => _context?.ConnectionId ?? _connectionId;
            set
            {
                if (_context != null) _context.ConnectionId = value;
                else _connectionId = value;
            }
        }

        /// <inheritdoc />
        public override IFeatureCollection Features => _context?.Features ?? _features;

        /// <inheritdoc />
        public override IDictionary<object, object> Items
        {
            get => _context?.Items ?? _items;
            set
            {
                if (_context != null) _context.Items = value;
                else _items = value;
            }
        }

        /// <inheritdoc />
        public override IDuplexPipe Transport
        {
            get => _context?.Transport;
            set => throw new NotSupportedException("The transport is that of the installed connection");
        }

        /// <inheritdoc />
        public override ILogger Logger
        {
            get => _logger;
            set => _logger = value ?? NullLogger.Instance;
        }

        /// <inheritdoc />
        public override IEnumerable<Exception> Errors => _context?.Errors ?? base.Errors;

        /// <summary>
        /// Makes this transport work over <paramref name="context"/>: its features, items, id and
        /// logger become the transport's. The transport is set as the connection's heartbeat
        /// feature, or listens to the one the connection already has, and publishes its
        /// <see cref="IChannelStatsFeature"/>.
        /// </summary>
        public virtual void InstallContext(ConnectionContext context)
        {
            _context = context ?? throw new ArgumentNullException(nameof(context));
            _logger = context.Logger ?? _logger;

            var heartbeat = context.Features.Get<IConnectionHeartbeatFeature>();
            if (heartbeat == null)
                context.Features.Set<IConnectionHeartbeatFeature>(this);
            else
                heartbeat.OnHeartbeat(static s => ((BufferedTransport<T>)s).Tick(), this);

            _stats.ConnectionId = context.ConnectionId;
            _stats.InitialTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            context.Features.Set<IChannelStatsFeature>(_stats);
        }

        /// <inheritdoc />
        public override void Abort(ConnectionAbortedException abortReason)
        {
            _aborted.Cancel();
            _context?.Abort(abortReason);
        }

        /// <inheritdoc />
        public override void AbortAndSetError(ConnectionAbortedException error)
        {
            if (_context == null)
            {
                base.AbortAndSetError(error);
                return;
            }

            _aborted.Cancel();
            _context.AbortAndSetError(error);
        }

        #endregion

        #region Channels and handlers

        /// <summary>
        /// Every received element, in order.
        /// </summary>
        public ChannelReader<T> ReceiveChannel => _receiveChannel.Reader;

        /// <summary>
        /// Canceled when the receive side has ended.
        /// </summary>
        public CancellationToken InputChannelCompleteToken => _inputComplete.Token;

        /// <summary>
        /// A token canceled when the receive side has ended or the connection is aborted.
        /// </summary>
        public CancellationToken GetJointCancellationToken()
        {
            if (_joint == null)
                Interlocked.CompareExchange(ref _joint, CancellationTokenSource.CreateLinkedTokenSource(_inputComplete.Token, _aborted.Token), null);

            return _joint.Token;
        }

        /// <summary>
        /// Calls <paramref name="action"/> with <paramref name="state"/> for every received element,
        /// before it is passed on to the channels.
        /// </summary>
        public BufferedTransport<T> OnReceived(Action<object, T> action, object state)
        {
            lock (_receivedHandlers)
                _receivedHandlers.Add((action, state));
            return this;
        }

        /// <summary>
        /// Calls <paramref name="action"/> with <paramref name="state"/> for every element just
        /// before it is framed and sent.
        /// </summary>
        public BufferedTransport<T> OnTransmit(Action<object, T> action, object state)
        {
            lock (_transmitHandlers)
                _transmitHandlers.Add((action, state));
            return this;
        }

        /// <summary>
        /// Queues <paramref name="element"/> for the transmit pump.
        /// </summary>
        public ValueTask SendAsync(T element, CancellationToken token = default) =>
            _transmitChannel.Writer.WriteAsync(element, token);

        /// <summary>
        /// Rents a channel: what is written to its Output is sent, and it receives the elements
        /// <paramref name="subscriptionPredicate"/> accepts (all when null). Disposing it ends the rent.
        /// </summary>
        public IChannelOwner<T> RentChannel(Func<T, bool> subscriptionPredicate)
        {
            var channel = new RentedChannel<T>(_transmitChannel.Writer, Channel.CreateUnbounded<T>(),
                Interlocked.Increment(ref _nextChannelId), subscriptionPredicate);

            lock (_rentedChannels)
                _rentedChannels.Add(channel);

            channel.Completed.ContinueWith(static (_, s) =>
            {
                var (transport, rented) = ((BufferedTransport<T>, RentedChannel<T>))s;
                lock (transport._rentedChannels)
                    transport._rentedChannels.Remove(rented);
                rented.Writer.TryComplete();
            }, (this, channel), TaskScheduler.Default);

            return channel;
        }

        /// <inheritdoc />
        public void OnHeartbeat(Action<object> action, object state)
        {
            lock (_heartbeatHandlers)
                _heartbeatHandlers.Add((action, state));
        }

        /// <summary>
        /// One heartbeat: runs the heartbeat handlers of the transport and of its rented channels.
        /// </summary>
        public void Tick()
        {
            (Action<object> action, object state)[] handlers;
            lock (_heartbeatHandlers)
                handlers = _heartbeatHandlers.ToArray();

            foreach (var (action, state) in handlers)
                action(state);

            foreach (var channel in RentedChannels())
                channel.Tick();
        }

        #endregion

        #region Pumps

        /// <summary>
        /// Lets the pumps move data.
        /// </summary>
        public void ReleasePumps() => _pumpsReleased.TrySetResult(null);

        /// <summary>
        /// Runs the receive and transmit pumps over the installed connection until the connection's
        /// input ends, it is aborted or <paramref name="token"/> is canceled.
        /// </summary>
        public async Task RunAsync(CancellationToken token = default)
        {
            using var cts = CancellationTokenSource.CreateLinkedTokenSource(token, _aborted.Token);

            await _pumpsReleased.Task.WaitAsync(cts.Token).ConfigureAwait(false);

            var transmit = TransmitAsync(cts.Token);

            try
            {
                await ReceiveAsync(cts.Token).ConfigureAwait(false);
            }
            finally
            {
                _transmitChannel.Writer.TryComplete();
                await transmit.ConfigureAwait(false);
                _stats.FinalTimestamp = System.Diagnostics.Stopwatch.GetTimestamp();
            }
        }

        private async Task ReceiveAsync(CancellationToken token)
        {
            var input = Transport.Input;
            Exception error = null;

            try
            {
                while (true)
                {
                    var result = await input.ReadAsync(token).ConfigureAwait(false);
                    var buffer = result.Buffer;
                    var consumed = buffer.Start;
                    var examined = buffer.Start;

                    try
                    {
                        while (!buffer.IsEmpty)
                        {
                            T element = default;
                            var complete = ReadFrame(buffer, out consumed, out examined, ref element, out var ex);

                            if (ex != null)
                            {
                                // Throws for the exceptions that are not to be handled.
                                _pipeExceptionHandlers.Apply(ex, buffer, out consumed, out examined, _logger);
                                complete = false;
                            }

                            if (!complete)
                                break;

                            Received(element);
                            buffer = buffer.Slice(consumed);
                            consumed = examined = buffer.Start;
                        }
                    }
                    finally
                    {
                        input.AdvanceTo(consumed, examined);
                    }

                    if (result.IsCompleted || result.IsCanceled)
                        break;
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                error = e;
                _logger.LogError(e, "Receive pump failed");
            }
            finally
            {
                _receiveChannel.Writer.TryComplete(error);

                foreach (var channel in RentedChannels())
                    channel.Writer.TryComplete(error);

                _inputComplete.Cancel();
            }
        }

        private async Task TransmitAsync(CancellationToken token)
        {
            var output = Transport.Output;

            try
            {
                await foreach (var element in _transmitChannel.Reader.ReadAllAsync(token).ConfigureAwait(false))
                {
                    (Action<object, T> action, object state)[] handlers;
                    lock (_transmitHandlers)
                        handlers = _transmitHandlers.ToArray();

                    foreach (var (action, state) in handlers)
                        action(state, element);

                    WriteFrame(element, output);
                    _stats.TotalMessageSent++;

                    var flush = await output.FlushAsync(token).ConfigureAwait(false);
                    if (flush.IsCompleted || flush.IsCanceled)
                        break;
                }
            }
            catch (OperationCanceledException) when (token.IsCancellationRequested)
            {
            }
            catch (Exception e)
            {
                _logger.LogError(e, "Transmit pump failed");
            }
        }

        private void Received(T element)
        {
            _stats.TotalMessagesReceived++;

            (Action<object, T> action, object state)[] handlers;
            lock (_receivedHandlers)
                handlers = _receivedHandlers.ToArray();

            foreach (var (action, state) in handlers)
                action(state, element);

            _receiveChannel.Writer.TryWrite(element);

            foreach (var channel in RentedChannels())
                if (channel.WillAccept(element))
                    channel.Writer.TryWrite(element);
        }

        private RentedChannel<T>[] RentedChannels()
        {
            lock (_rentedChannels)
                return _rentedChannels.ToArray();
        }

        #endregion
    }
}
