using System;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Services
{
    /// <summary>
    /// Hosted service that drains an unbounded channel on one background loop and hands items to
    /// OnChannelItemReceived one at a time, in write order.
    /// </summary>
    public abstract class ChannelProcessingService<T> : IHostedService
    {
        private readonly Channel<T> _channel;
        private CancellationTokenSource _cts;
        private Task _readTask;
        private bool _isStarted = false;
        
        protected ChannelProcessingService()
        {
            _channel = Channel.CreateUnbounded<T>();
        }

        /// <summary>
        /// Read items from the channel until the cancellation token has been cancelled
        /// </summary>
        private async ValueTask ReadChannel()
        {
            // The loop ends when cancellation is seen, or when WaitToReadAsync returns false
            // because the writer was completed. Items already buffered when the inner loop is
            // running are still handled.
            while (!_cts.IsCancellationRequested && await _channel.Reader.WaitToReadAsync())
                while (_channel.Reader.TryRead(out var item))
                    await OnChannelItemReceived(item);
        }

        protected abstract ValueTask OnChannelItemReceived(T te);

        protected virtual Task OnServiceStarted()
        {
            return Task.CompletedTask;
        }

        protected virtual Task OnServiceStopping()
        {
            return Task.CompletedTask;
        }
        /// <summary>
        /// Write a new element to the channel
        /// </summary>
        /// <param name="element"></param>
        public void WriteToChannel(T element)
        {
            // Once stopping has begun, new items are dropped without error; items written before
            // StartAsync wait in the channel.
            if (_cts?.IsCancellationRequested == true) return;

            _channel.Writer.TryWrite(element);
        }

        public Task StartAsync(CancellationToken cancellationToken)
        {
            //No need to run
            if (_isStarted) return Task.CompletedTask;

            // A second StartAsync call returns early, so only one read loop ever runs.
            _isStarted = true;
            
            _cts = new CancellationTokenSource();

            //Complete the writer, this ends the read loop
            var ctr = _cts.Token.Register(channel => ((ChannelWriter<T>) channel).Complete(), _channel.Writer);

            _readTask = ReadChannel().AsTask();

            return OnServiceStarted();

        }

        public async Task StopAsync(CancellationToken cancellationToken)
        {
            //We haven't started, no need to stop
            if (!_isStarted) return;

            // The stopping hook runs to its end, and any exception from it reaches the caller,
            // before the read loop is cancelled.
            await OnServiceStopping();
            
            _cts.Cancel();
            _cts.Dispose();

            // Awaiting StopAsync waits for the read loop, including any item being handled, to
            // finish.
            await _readTask;
        }
    }
}
