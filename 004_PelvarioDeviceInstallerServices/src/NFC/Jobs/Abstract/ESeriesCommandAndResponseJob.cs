/*
 * Adapts the base job's per-message hook to one-reply commands: each message handed to
 * TryCompleteWithIncomingMessage is parsed by the subclass and ends the job.
 */
using System.Threading;
using SyveVik.Devices.ESeries.Abstractions.Messages;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    /// <summary>
    /// A job that sends a command and completes with the first corresponding reply.
    /// </summary>
    public abstract class ESeriesCommandAndResponseJob<T> : ESeriesSendAndReceiveJob<T>
    {
        protected ESeriesCommandAndResponseJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device, cancellationToken)
        {
        }

        protected abstract T ParseResponse(IESeriesRoutedMessage message);

        protected sealed override bool TryCompleteWithIncomingMessage(IESeriesRoutedMessage incomingMessage, out T result, CancellationToken cancellationToken)
        {
            // Returning true every time means no message is skipped, so ParseResponse must accept
            // whatever reply arrives.
            result = ParseResponse(incomingMessage);
            return true;
        }
    }
}
