/*
 * Wraps a duplex channel, either handed in or rented from a BufferedTransport with a per-message
 * filter, and adds typed send and receive helpers over its writer and reader. Sends pass through
 * the OnSend hook before writing, and receives wait for data, take one item and pass it through
 * OnReceive. SendRequestAsync chains one send with one receive, while WaitFor and WaitForAndParse
 * keep receiving until a message matches. Dispose releases the underlying channel once and
 * completes the Completed task.
 */
using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.Utility.Pipelines.DataFlow;

namespace SyveVik.Devices.Utility.Pipelines.Channels
{
    public class ChannelSubscriber<T> : IChannelOwner<T>
    {
        protected readonly IChannelOwner<T>         _channelSource;
        /// <summary>
        /// Completed only by Dispose, so awaiting Completed tells when this subscriber was
        /// disposed.
        /// </summary>
        private readonly   TaskCompletionSource<object> _tcs;
        public ChannelWriter<T> Output    => _channelSource.Output;
        public ChannelReader<T> Input     => _channelSource.Input;
        public int              Id        => _channelSource.Id;
        public Task             Completed => _tcs.Task;


        private object          _disposed = null;
        private static readonly object DisposedSentinel = new object();

        public void Dispose()
        {
            // Null while live; the atomic swap lets only the first call, even across threads,
            // dispose the source and set the result, which would throw if set twice.
            if (Interlocked.CompareExchange(ref _disposed, DisposedSentinel, null) == null)
            {
                _channelSource.Dispose();

                _tcs.SetResult(true);
            }
        }
        
        /// <summary>
        /// Useful for logging
        /// </summary>
        protected virtual void OnSend(T element){}
        
        /// <summary>
        /// Useful for logging
        /// </summary>
        protected virtual void OnReceive(T element){}


        private ChannelSubscriber()
        {
            _tcs = new TaskCompletionSource<object>();
        }

        
        public ChannelSubscriber(IChannelOwner<T> channelSource) :this()
        {
            _channelSource = channelSource;
        }


        public ChannelSubscriber(BufferedTransport<T> transport) :this()
        {
            // The virtual predicate is passed as a delegate, so a derived class's override decides
            // which messages the rented channel delivers.
            _channelSource = transport.RentChannel(SubscriptionPredicate);
        }

        /// <summary>
        /// The predicate applied to the incoming messages
        /// subscriber will only receive messages that meets the predicate
        /// </summary>
        protected virtual bool SubscriptionPredicate(T element) => true;

        /// <summary>
        /// Send and await a response asynchronously
        /// subscriber will only receive messages that meets the predicate
        /// </summary>
        public async ValueTask<T> SendRequestAsync(T message, CancellationToken token)
        {
            
            await SendAsync(message, token).ConfigureAwait(false);

            
            T response =  await ReceiveAsync(token).ConfigureAwait(false);

            // For reference types ReceiveAsync yields null once the channel is closed and empty,
            // and that is surfaced as cancellation.
            if (response == null)
                throw new TaskCanceledException();
            return response;
        }


        public async ValueTask SendAsync(T message, CancellationToken token)
        {
            OnSend(message);
            await Output.WriteAsync(message, token).ConfigureAwait(false);
        }

        public async ValueTask<T> ReceiveAsync(CancellationToken token)
        {
            // False means the reader is completed and drained, so default is returned instead of
            // throwing.
            if (!await Input.WaitToReadAsync(token).ConfigureAwait(false))
            {
                return default;
            }

            // The item can already be gone if another reader took it, which also yields default.
            if (!Input.TryRead(out var message))
            {
                return default;
            }

            OnReceive(message);

            return message;
        }

        public async ValueTask<T> WaitFor(Func<T, bool> predicate, CancellationToken token)
        {
            T msg;
            msg = await ReceiveAsync(token);
            // The predicate also sees the default value returned when nothing could be read, so it
            // must handle that value.
            while (!predicate(msg))
            {
                // A completed and drained channel yields nothing more, so stop waiting.
                if (Input.Completion.IsCompleted)
                    throw new TaskCanceledException();
                msg = await ReceiveAsync(token);
            }
            return msg;
        }

        public async ValueTask<TResult> WaitForAndParse<TResult>(WaitForAndParseDelegate<T, TResult> parseDelegate, CancellationToken token)
        {
            TResult result = default;
            T msg;
            msg = await ReceiveAsync(token);
            while (!parseDelegate(msg, out result))
            {
                // A completed and drained channel yields nothing more, so stop waiting.
                if (Input.Completion.IsCompleted)
                    throw new TaskCanceledException();
                msg = await ReceiveAsync(token);
            }
            return result;
        }

        
        
        public void OnHeartbeat(Action<object> action, object state)
        {
            _channelSource.OnHeartbeat(action, state);
        }

    }
}
