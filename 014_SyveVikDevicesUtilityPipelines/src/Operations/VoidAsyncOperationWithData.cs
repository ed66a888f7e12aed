/*
 * Adds a settable Item of type TData to an operation whose result type is VoidResult; constructor
 * arguments pass unchanged to the base.
 */
using System.Threading;

namespace SyveVik.Devices.Utility.Pipelines.Operations
{
    internal sealed class VoidAsyncOperationWithData<TData> : AsyncOperation<VoidResult>
    {
        public VoidAsyncOperationWithData(bool runContinuationsAsynchronously, CancellationToken cancellationToken = default, bool pooled = false) : base(runContinuationsAsynchronously, cancellationToken, pooled)
        {}

        public TData Item { get; set; }
    }
}
