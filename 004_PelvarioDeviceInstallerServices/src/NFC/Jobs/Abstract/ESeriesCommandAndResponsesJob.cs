using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    /// <summary>
    /// A job that sends a command and gathers replies into Result until IsComplete says so.
    /// </summary>
    public abstract class ESeriesCommandAndResponsesJob<T> : ESeriesSendAndReceiveJob<T>
    {
        protected ESeriesCommandAndResponsesJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected abstract override T CreateResult();

        /// <summary>
        /// Adds what a corresponding reply holds to Result.
        /// </summary>
        protected abstract bool ProcessIncomingMessage(IESeriesRoutedMessage message);

        protected abstract bool IsComplete();

        protected sealed override bool TryCompleteWithIncomingMessage(IESeriesRoutedMessage incomingMessage, out T result, CancellationToken cancellationToken)
        {
            ProcessIncomingMessage(incomingMessage);
            result = Result;
            return IsComplete();
        }
    }
}
