/*
 * Base for adapters that process a readable byte sequence together with an output IBufferWriter
 * and report the outcome as a FrameProcessResult: completion flag, consumed and examined
 * positions, and any exception. Each adapter keeps one reusable result object and one pooled async
 * operation created without a cancellation token; Reset clears the result so values from the
 * previous frame do not carry over.
 */
using System;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;
using SyveVik.Devices.Utility.Pipelines.Operations;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    public abstract class FrameAdapter : IFrameAdapter
    {
        /// <summary>
        /// Shared across calls, so a result read after a later ProcessSequence shows the newer
        /// values.
        /// </summary>
        protected FrameProcessResult _result;
        protected readonly AsyncOperation<FrameProcessResult> _frameOperation;

        public abstract ValueTask<FrameProcessResult> ProcessSequence(in ReadOnlySequence<byte> readableBuffer,
            IBufferWriter<byte> writer);

        protected FrameAdapter(bool runContinuationsSynchronously)
        {
            _result = new FrameProcessResult();
            _frameOperation = new AsyncOperation<FrameProcessResult>(runContinuationsSynchronously, CancellationToken.None, true);
        }

        protected virtual void Reset()
        {
            _result.Reset();
        }
    }

    /// <summary>
    /// Fixes AsyncOperation's type argument to FrameProcessResult, defaulting to no cancellation
    /// and no pooling.
    /// </summary>
    public class FrameOperation : AsyncOperation<FrameProcessResult>
    {
        public FrameOperation(bool runContinuationsAsynchronously,
            CancellationToken cancellationToken = new CancellationToken(), bool pooled = false) : base(
            runContinuationsAsynchronously, cancellationToken, pooled)
        {
        }
    }

    public class FrameProcessResult
    {
        public bool FrameComplete { get; set; }
        public SequencePosition Consumed { get; set; }
        public SequencePosition Examined { get; set; }
        public Exception Exception { get; set; }

        /// <summary>
        /// Returns the result to its initial state so the same instance can serve the next frame.
        /// </summary>
        public void Reset()
        {
            FrameComplete = false;
            Consumed = default;
            Examined = default;
            Exception = null;
        }
    }
}
