/*
 * Counts outstanding leases and exposes a task that completes whenever the count drops back to
 * zero. LeaseResource raises the count under a lock and returns a handle whose first Dispose
 * lowers it. The lease that moves the count from zero to one swaps in a fresh pending completion
 * source, and the release that brings it back to zero completes that source. WaitForClearance
 * returns whichever task is current at the time of the call.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Application
{
    public class AsyncResourceCounter : IAsyncResourceCounter
    {
        /// <summary>
        /// One shared, already completed source stands for the idle state, so waiting while no
        /// leases are outstanding returns at once.
        /// </summary>
        static AsyncResourceCounter()
        {
            CompletedTcs = new TaskCompletionSource<object>();
            CompletedTcs.SetResult(null);
        }

        private static TaskCompletionSource<object> CompletedTcs { get; }

        private TaskCompletionSource<object> _tcs;

        public long Count => _count;
        private long _count = 0;

        private CancellationToken _token;
        private readonly object _mutex = new object();
        private readonly ILogger _logger;

        public AsyncResourceCounter(CancellationToken token, ILogger logger)
        {
            _token = token;
            _logger = logger;
            _tcs = CompletedTcs;
        }

        private void Release(string owner)
        {
            _logger.LogTrace("Resource count decremented by " + owner);
            lock (_mutex)
            {
                _count--;
                // Example: two leases raise the count to 2; disposing both brings it to 0 here and
                // completes the task that every earlier WaitForClearance caller holds.
                if (_count == 0)
                {
                    _tcs.SetResult(true);
                }
            }
        }

        public IDisposable LeaseResource(string lessee)
        {
            lock (_mutex)
            {
                _count++;

                if (_count == 1)
                {
                    _tcs = new TaskCompletionSource<object>();
                }

            }

            _logger.LogTrace("Resource count incremented by " + lessee);
            return new ResourceHandle(this, lessee);
        }

        public Task WaitForClearance()
        {
            Task task = null;
            // Sync work and resource count with mutex
            lock (_mutex)
            {
                task = _tcs.Task;
            }
            return task;
        }

        private class ResourceHandle : IDisposable
        {
            private AsyncResourceCounter _counter;
            private readonly string _owner;
            private static readonly object _disposedSentinel = new object();
            private Object _disposed = null;

            public ResourceHandle(AsyncResourceCounter counter, string owner)
            {
                _counter = counter;
                _owner = owner;
            }
            public void Dispose()
            {
                // CompareExchange lets only the first Dispose, even when calls race, reach
                // Release, so one handle never lowers the count twice.
                if (Interlocked.CompareExchange(ref _disposed, _disposedSentinel, null) == null)
                {
                    _counter.Release(_owner);
                    _counter = null;
                }
            }
        }
    }
}
