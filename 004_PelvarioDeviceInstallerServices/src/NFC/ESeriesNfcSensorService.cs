/*
 * Exposes mote-side NFC operations: writing and reading the mote's network ID and join key, and
 * reading its MAC address. Each call builds a job, queues it on the shared NFC adapter and awaits
 * its task.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC.Jobs;

namespace Pelvario.DeviceInstaller.Services.NFC;

using Core.NFC.Models;


public class ESeriesNfcSensorService : ESeriesNfcService, IESeriesNfcSensorService
{
    public ESeriesNfcSensorService(INfcAdapter nfcAdapter) : base(nfcAdapter) { }

    public async Task<bool> SetMoteNetworkInfo(IESeriesNfcDevice eSeries, MoteNetworkInfo networkInfo, CancellationToken cancellationToken)
    {
        var job = new SetMoteNetworkInfoJob(eSeries, networkInfo, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    public async Task<MoteNetworkInfo> GetMoteNetworkInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var getNetworkId = new GetMoteNetworkIdJob(eSeries, cancellationToken);
        var getJoinKey = new GetMoteJoinKeyJob(eSeries, cancellationToken);

        // The ID and join key jobs are queued together in one call and awaited in that order. A
        // failure in either one propagates to the caller.
        NfcAdapter.Enqueue(getNetworkId, getJoinKey);

        var networkId = await getNetworkId.Task;
        var joinKeyBytes = await getJoinKey.Task;

        return new MoteNetworkInfo()
        {
            NetworkId = networkId,
            JoinKey = joinKeyBytes,
        };
    }

    public async Task<byte[]> GetMacAddress(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new GetMacAddressJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }
}
