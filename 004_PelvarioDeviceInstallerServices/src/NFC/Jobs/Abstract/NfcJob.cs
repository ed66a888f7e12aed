using System;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    /// <summary>
    /// Base of every NFC job: runs up to NumAttempts attempts, each cut off after AttemptTimeout,
    /// and completes Task with the first successful result. When every attempt fails, Task ends as
    /// the last attempt ended: cancelled when it timed out (or the job was cancelled), faulted with
    /// its exception when it threw, and faulted with an NfcCommuncicationException when it could
    /// not talk to the unit (TryExecute returned false).
    /// </summary>
    public abstract class NfcJob<T> : INfcJob
    {
        private readonly CancellationToken _cancellationToken;
        private readonly TaskCompletionSource<T> _tcs = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

        protected NfcJob(CancellationToken cancellationToken)
        {
            _cancellationToken = cancellationToken;
            Result = CreateResult();
        }

        /// <summary>
        /// Completes when the job has run.
        /// </summary>
        public Task<T> Task => _tcs.Task;

        /// <summary>
        /// The result so far; read after a cancel or failure it holds what was collected.
        /// </summary>
        public T Result { get; protected set; }

        public virtual int NumAttempts => 1;

        protected virtual TimeSpan AttemptTimeout => TimeSpan.FromSeconds(30);

        /// <summary>
        /// The initial Result.
        /// </summary>
        protected virtual T CreateResult() => default;

        protected abstract bool TryExecute(out T result, CancellationToken cancellationToken);

        public bool Execute(CancellationToken cancellationToken)
        {
            Exception failure = null;
            var timedOut = false;

            for (var attempt = 1; attempt <= NumAttempts; attempt++)
            {
                if (_cancellationToken.IsCancellationRequested || cancellationToken.IsCancellationRequested)
                {
                    _tcs.TrySetCanceled();
                    return false;
                }

                failure = null;
                timedOut = false;

                using (var timeoutCts = new CancellationTokenSource(AttemptTimeout))
                using (var attemptCts = CancellationTokenSource.CreateLinkedTokenSource(_cancellationToken, cancellationToken, timeoutCts.Token))
                {
                    try
                    {
                        if (TryExecute(out var result, attemptCts.Token))
                        {
                            Result = result;
                            _tcs.TrySetResult(result);
                            return true;
                        }
                    }
                    catch (OperationCanceledException)
                    {
                        timedOut = true;
                        Log.Warning("Attempt {Attempt} of {JobName} timed out", attempt, GetType().Name);
                    }
                    catch (Exception e)
                    {
                        failure = e;
                        Log.Error(e, "Attempt {Attempt} of {JobName} failed", attempt, GetType().Name);
                    }
                }
            }

            if (timedOut || _cancellationToken.IsCancellationRequested || cancellationToken.IsCancellationRequested)
            {
                _tcs.TrySetCanceled();
            }
            else if (failure != null)
            {
                _tcs.TrySetException(failure);
            }
            else
            {
                _tcs.TrySetException(new NfcCommuncicationException($"{GetType().Name} failed after {NumAttempts} attempt(s)"));
            }

            return false;
        }
    }
}
