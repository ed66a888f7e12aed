using System;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;
using System.Threading.Tasks.Sources;

namespace SyveVik.Devices.Utility.Pipelines.Operations
{
    /// <summary>
    /// A reusable source for <see cref="ValueTask"/> and <see cref="ValueTask{TResult}"/>, in the
    /// manner of the channel operations of System.Threading.Channels (MIT). A pooled operation
    /// starts available and must be taken with <see cref="TryOwnAndReset"/> before each use; it
    /// becomes available again once its result has been read. A cancelable operation completes as
    /// canceled when its token fires. Only the first TrySet* of a use completes it.
    /// </summary>
    public class AsyncOperation<TResult> : AsyncOperation, IValueTaskSource, IValueTaskSource<TResult>
    {
        private readonly CancellationTokenRegistration _registration;
        private readonly bool _pooled;
        private readonly bool _runContinuationsAsynchronously;
        private volatile int _completionReserved;
        private TResult _result;
        private ExceptionDispatchInfo _error;
        private Action<object> _continuation;
        private object _continuationState;
        private object _schedulingContext;
        private ExecutionContext _executionContext;
        private short _currentId;

        /// <summary>
        /// Creates an operation. <paramref name="pooled"/> operations cannot be cancelable.
        /// </summary>
        public AsyncOperation(bool runContinuationsAsynchronously, CancellationToken cancellationToken = default, bool pooled = false)
        {
            _continuation = pooled ? s_availableSentinel : null;
            _pooled = pooled;
            _runContinuationsAsynchronously = runContinuationsAsynchronously;

            if (cancellationToken.CanBeCanceled)
            {
                CancellationToken = cancellationToken;
                _registration = cancellationToken.UnsafeRegister(static s =>
                {
                    var thisRef = (AsyncOperation<TResult>)s;
                    thisRef.TrySetCanceled(thisRef.CancellationToken);
                }, this);
            }
        }

        /// <summary>
        /// The token that cancels the operation.
        /// </summary>
        public CancellationToken CancellationToken { get; }

        /// <summary>
        /// A <see cref="ValueTask"/> over the current use of the operation.
        /// </summary>
        public ValueTask ValueTask => new ValueTask(this, _currentId);

        /// <summary>
        /// A <see cref="ValueTask{TResult}"/> over the current use of the operation.
        /// </summary>
        public ValueTask<TResult> ValueTaskOfT => new ValueTask<TResult>(this, _currentId);

        /// <summary>
        /// True once a result, an exception or a cancellation has been set.
        /// </summary>
        public bool IsCompleted => ReferenceEquals(_continuation, s_completedSentinel);

        /// <inheritdoc />
        public ValueTaskSourceStatus GetStatus(short token)
        {
            if (_currentId != token)
                ThrowIncorrectCurrentIdException();

            return
                !IsCompleted ? ValueTaskSourceStatus.Pending :
                _error == null ? ValueTaskSourceStatus.Succeeded :
                _error.SourceException is OperationCanceledException ? ValueTaskSourceStatus.Canceled :
                ValueTaskSourceStatus.Faulted;
        }

        /// <inheritdoc />
        public TResult GetResult(short token)
        {
            if (_currentId != token)
                ThrowIncorrectCurrentIdException();

            if (!IsCompleted)
                ThrowIncompleteOperationException();

            ExceptionDispatchInfo error = _error;
            TResult result = _result;
            _currentId++;

            // Only after everything needed has been read: the operation may be reused at once.
            if (_pooled)
                Volatile.Write(ref _continuation, s_availableSentinel);

            error?.Throw();
            return result;
        }

        void IValueTaskSource.GetResult(short token) => GetResult(token);

        /// <summary>
        /// Takes an available pooled operation for a new use and clears the previous one. False
        /// when the operation is still in use.
        /// </summary>
        public bool TryOwnAndReset()
        {
            if (ReferenceEquals(Interlocked.CompareExchange(ref _continuation, null, s_availableSentinel), s_availableSentinel))
            {
                _continuationState = null;
                _completionReserved = 0;
                _result = default;
                _error = null;
                _schedulingContext = null;
                _executionContext = null;
                return true;
            }

            return false;
        }

        /// <inheritdoc />
        public void OnCompleted(Action<object> continuation, object state, short token, ValueTaskSourceOnCompletedFlags flags)
        {
            if (_currentId != token)
                ThrowIncorrectCurrentIdException();

            if (_continuationState != null)
                ThrowMultipleContinuations();

            _continuationState = state;

            if ((flags & ValueTaskSourceOnCompletedFlags.FlowExecutionContext) != 0)
                _executionContext = ExecutionContext.Capture();

            SynchronizationContext sc = null;
            TaskScheduler ts = null;
            if ((flags & ValueTaskSourceOnCompletedFlags.UseSchedulingContext) != 0)
            {
                sc = SynchronizationContext.Current;
                if (sc != null && sc.GetType() != typeof(SynchronizationContext))
                {
                    _schedulingContext = sc;
                }
                else
                {
                    sc = null;
                    ts = TaskScheduler.Current;
                    if (ts != TaskScheduler.Default)
                        _schedulingContext = ts;
                }
            }

            Action<object> prevContinuation = Interlocked.CompareExchange(ref _continuation, continuation, null);
            if (prevContinuation != null)
            {
                // Already completed: run the continuation now, where it asked to run.
                if (!ReferenceEquals(prevContinuation, s_completedSentinel))
                    ThrowMultipleContinuations();

                if (_schedulingContext == null)
                {
                    if (_executionContext == null)
                        ThreadPool.UnsafeQueueUserWorkItem(continuation, state, preferLocal: false);
                    else
                        ThreadPool.QueueUserWorkItem(continuation, state, preferLocal: false);
                }
                else if (sc != null)
                {
                    sc.Post(static s =>
                    {
                        var t = (Tuple<Action<object>, object>)s;
                        t.Item1(t.Item2);
                    }, Tuple.Create(continuation, state));
                }
                else
                {
                    Task.Factory.StartNew(continuation, state, CancellationToken.None, TaskCreationOptions.DenyChildAttach, ts);
                }
            }
        }

        /// <summary>
        /// Drops the cancellation registration. False when cancellation has already claimed the
        /// completion.
        /// </summary>
        public bool UnregisterCancellation()
        {
            if (CancellationToken.CanBeCanceled)
            {
                _registration.Dispose();
                return _completionReserved == 0;
            }

            return true;
        }

        /// <summary>
        /// Completes the operation with <paramref name="item"/>. False when already completed.
        /// </summary>
        public bool TrySetResult(TResult item)
        {
            UnregisterCancellation();

            if (TryReserveCompletionIfCancelable())
            {
                _result = item;
                SignalCompletion();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Completes the operation with <paramref name="exception"/>. False when already completed.
        /// </summary>
        public bool TrySetException(Exception exception)
        {
            UnregisterCancellation();

            if (TryReserveCompletionIfCancelable())
            {
                _error = ExceptionDispatchInfo.Capture(exception);
                SignalCompletion();
                return true;
            }

            return false;
        }

        /// <summary>
        /// Completes the operation as canceled. False when already completed.
        /// </summary>
        public bool TrySetCanceled(CancellationToken cancellationToken = default)
        {
            if (TryReserveCompletionIfCancelable())
            {
                _error = ExceptionDispatchInfo.Capture(new OperationCanceledException(cancellationToken));
                SignalCompletion();
                return true;
            }

            return false;
        }

        // Every operation reserves its completion, cancelable or not, so that only the first
        // TrySet* of a use completes it and later ones return false (the channel operation
        // manager relies on that).
        private bool TryReserveCompletionIfCancelable() =>
            Interlocked.CompareExchange(ref _completionReserved, 1, 0) == 0;

        private void SignalCompletion()
        {
            if (_continuation != null || Interlocked.CompareExchange(ref _continuation, s_completedSentinel, null) != null)
            {
                // A continuation is waiting: run it where it asked to run.
                if (_schedulingContext == null)
                {
                    if (_runContinuationsAsynchronously)
                    {
                        ThreadPool.UnsafeQueueUserWorkItem(static s => ((AsyncOperation<TResult>)s).SetCompletionAndInvokeContinuation(), this, preferLocal: false);
                        return;
                    }
                }
                else if (_schedulingContext is SynchronizationContext sc)
                {
                    if (_runContinuationsAsynchronously || sc != SynchronizationContext.Current)
                    {
                        sc.Post(static s => ((AsyncOperation<TResult>)s).SetCompletionAndInvokeContinuation(), this);
                        return;
                    }
                }
                else
                {
                    TaskScheduler ts = (TaskScheduler)_schedulingContext;
                    if (_runContinuationsAsynchronously || ts != TaskScheduler.Current)
                    {
                        Task.Factory.StartNew(static s => ((AsyncOperation<TResult>)s).SetCompletionAndInvokeContinuation(), this,
                            CancellationToken.None, TaskCreationOptions.DenyChildAttach, ts);
                        return;
                    }
                }

                SetCompletionAndInvokeContinuation();
            }
        }

        private void SetCompletionAndInvokeContinuation()
        {
            if (_executionContext == null)
            {
                Action<object> c = _continuation;
                _continuation = s_completedSentinel;
                c(_continuationState);
            }
            else
            {
                ExecutionContext.Run(_executionContext, static s =>
                {
                    var thisRef = (AsyncOperation<TResult>)s;
                    Action<object> c = thisRef._continuation;
                    thisRef._continuation = s_completedSentinel;
                    c(thisRef._continuationState);
                }, this);
            }
        }
    }
}
