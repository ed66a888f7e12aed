/*
 * Runs E-series NFC operations by wrapping each one in a job, handing it to the shared INfcAdapter
 * queue and awaiting the job's task for the result. EnsureActivated and EnsureDeactivated first
 * enqueue a state query job and then decide whether an activate or deactivate job is needed, so
 * one call can enqueue several jobs one after another.
 */
using Pelvario.DeviceInstaller.Core.Extensions;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.NFC.Jobs;
using Pelvario.DeviceInstaller.Services.NFC.Jobs.Abstract;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Abstract, but has no abstract members; subclasses supply the adapter and can override
    /// GetUnitInfo.
    /// </summary>
    public abstract class ESeriesNfcService : IESeriesNfcService
    {
        protected INfcAdapter NfcAdapter { get; }

        protected ESeriesNfcService(INfcAdapter nfcAdapter)
        {
            this.NfcAdapter = nfcAdapter;
        }

        /// <summary>
        /// Single throws unless the job yields exactly one UnitInfo.
        /// </summary>
        public virtual async Task<UnitInfo> GetUnitInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var job = new GetUnitInfoJob(eSeries, cancellationToken);

            this.NfcAdapter.Enqueue(job);

            return (await job.Task).Single();
        }

        /// <summary>
        /// Checks the NFC manager first, and the proximity manager only if the NFC manager is
        /// active, then activates whichever was found deactivated, with NFC taking precedence.
        /// Cancellation during the check counts as an NFC deactivation, so activation is still
        /// tried; other failures during the check become NfcCommuncicationException. A failed
        /// activation gives false. True means nothing needed activating or activation succeeded.
        /// </summary>
        public async Task<bool> EnsureActivated(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var isNfcDeactivated = false;
            var isProximityDeactivated = false;

            try
            {
                // Get Deactivated State
                var getDeactivatedJob = new GetDeactivatedStateJob(eSeries, NfcJobConstants.NfcManager, cancellationToken);

                this.NfcAdapter.Enqueue(getDeactivatedJob);

                isNfcDeactivated = await getDeactivatedJob.Task;

                if (!isNfcDeactivated)
                {
                    var getProximityDeactivatedJob =
                        new GetDeactivatedStateJob(eSeries, NfcJobConstants.ProximityManager, cancellationToken);

                    this.NfcAdapter.Enqueue(getProximityDeactivatedJob);

                    isProximityDeactivated = await getProximityDeactivatedJob.Task;
                }
            }
            catch (OperationCanceledException)
            {
                isNfcDeactivated = true;
            }
            catch (Exception)
            {
                throw new NfcCommuncicationException("Unable to wake device");
            }

            if (isNfcDeactivated)
            {
                try
                {
                    var activateJob = new ActivateJob(eSeries, NfcJobConstants.NfcManager, cancellationToken);

                    this.NfcAdapter.Enqueue(activateJob);

                    return await activateJob.Task;
                }
                catch (Exception)
                {
                    return false;
                }
            }
            if (isProximityDeactivated)
            {
                try
                {
                    var activateJob = new ActivateJob(eSeries, NfcJobConstants.ProximityManager, cancellationToken);

                    this.NfcAdapter.Enqueue(activateJob);

                    var isSuccess = await activateJob.Task;

                    try
                    {
                        if (isSuccess)
                        {
                            return true;
                        }

                        return false;
                    }
                    catch (Exception e)
                    {
                       Log.Error(e, "Is this an error?");
                    }

                    return true;
                }
                catch (Exception)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only the NFC manager's state is queried; if it is already deactivated, no deactivate job
        /// is enqueued. Exceptions from either job reach the caller.
        /// </summary>
        public async Task<bool> EnsureDeactivated(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var isDeactivatedOperation =
                new GetDeactivatedStateJob(eSeries, NfcJobConstants.NfcManager, cancellationToken);

            this.NfcAdapter.Enqueue(isDeactivatedOperation);

            if (await isDeactivatedOperation.Task)
            {
                return true;
            }

            var deactivateJob = new DeactivateJob(eSeries, cancellationToken);

            this.NfcAdapter.Enqueue(deactivateJob);

            return await deactivateJob.Task;
        }

        public async Task<bool> SetDeviceIdentifier(IESeriesNfcDevice eSeries, DeviceIdentifier deviceIdentifier, CancellationToken cancellationToken)
        {
            var setDeviceIdentifierJob = new SetDeviceIdentifierJob(eSeries, deviceIdentifier, cancellationToken);

            this.NfcAdapter.Enqueue(setDeviceIdentifierJob);

            return await setDeviceIdentifierJob.Task;
        }

        /// <summary>
        /// The result is the StartupInfo produced by ResetJob.
        /// </summary>
        public async Task<StartupInfo> Reset(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var resetJob = new ResetJob(eSeries, cancellationToken);

            this.NfcAdapter.Enqueue(resetJob);

            return await resetJob.Task;
        }

        /// <summary>
        /// Completes when ClearJob finishes; if the job faults, its exception is rethrown here.
        /// </summary>
        public async Task Clear(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var resetJob = new ClearJob(eSeries, cancellationToken);
            this.NfcAdapter.Enqueue(resetJob);

            await resetJob.Task;
        }
    }
}
