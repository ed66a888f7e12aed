/*
 * Turns a one-way command into a job whose result is just whether the command was sent and the
 * device reconnected within ReconnectDelay.
 */
using System;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract
{
    public abstract class ESeriesCommandJob : ESeriesJob<bool>
    {
        protected override TimeSpan AttemptTimeout { get; } = TimeSpan.FromSeconds(10);

        protected ESeriesCommandJob(IESeriesNfcDevice device, CancellationToken cancellationToken) : base(device,
            cancellationToken)
        {
        }

        protected override bool TryExecute(out bool result, CancellationToken cancellationToken)
        {
            // The result and the return value are the same bool.
            result = SendAndReconnect();
            return result;
        }
    }
}
