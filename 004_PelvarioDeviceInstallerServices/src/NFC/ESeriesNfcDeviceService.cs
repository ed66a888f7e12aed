/*
 * Exposes the E-series device operations as awaitable methods over the shared NFC adapter's job
 * queue. Almost every method builds one job object, hands it to NfcAdapter.Enqueue and awaits the
 * job's Task. The queue's consumer therefore decides when the device is actually talked to, and
 * jobs run in the order they were queued. A few methods add logic on top: filtering unit info by
 * model, turning cancellation into a returned mote-array result, polling until a given mote
 * appears, and combining several reads into one result object.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.NFC.Jobs;
using SyveVik.Devices.ESeries.Enumerations.Default;

namespace Pelvario.DeviceInstaller.Services.NFC;

using Core.NFC.Models;
using Core.Models;


public class ESeriesNfcDeviceService : ESeriesNfcService, IESeriesNfcDeviceService
{
    public ESeriesNfcDeviceService(INfcAdapter nfcAdapter) : base(nfcAdapter) { }

    public override async Task<UnitInfo> GetUnitInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        // The job receives a predicate that is true once its unit-info list holds any entry whose
        // Model is one of six names. The same six names select the returned entry below, so the
        // result is the first matching entry, or null when the list has none.
        var unitInfoJob = new GetUnitInfoJob(eSeries,
            (u =>  u.Any(x => x.Model == "E5" || x.Model == "E4" || x.Model == "BogieIQ" || x.Model == "B3" || x.Model == "W3" || x.Model == "WagonIQ")), cancellationToken);
        

        NfcAdapter.Enqueue(unitInfoJob);
        
        return (await unitInfoJob.Task).FirstOrDefault(x => x.Model == "E5" || x.Model == "E4" || x.Model == "BogieIQ" || x.Model == "B3" || x.Model == "W3" || x.Model == "WagonIQ");
    }

    public async Task<ManagerNetworkInfo> GetManagerNetworkInfo(IESeriesNfcDevice eSeries,
        CancellationToken cancellationToken)
    {
        var getNetworkId = new GetManagerNetworkIdJob(eSeries, cancellationToken);
        var getJoinKey = new GetManagerJoinKeyJob(eSeries, cancellationToken);

        // Both jobs go in through one Enqueue call, so the network ID read and the join key read
        // are queued together. The ID is awaited first, and an exception from either task
        // propagates to the caller.
        NfcAdapter.Enqueue(getNetworkId, getJoinKey);

        var networkId = await getNetworkId.Task;
        var joinKeyBytes = await getJoinKey.Task;

        return new ManagerNetworkInfo()
        {
            NetworkId = networkId,
            JoinKey = joinKeyBytes,
        };
    }

    public async Task<bool> SetManagerNetworkInfo(IESeriesNfcDevice eSeries, ManagerNetworkInfo networkInfo,
        CancellationToken cancellationToken)
    {
        var job = new SetManagerNetworkInfoJob(eSeries, networkInfo, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    public async Task<bool> EnableNetworkFormingMode(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new EnableNetworkFormingModeJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    /// <summary>
    /// attempts is passed to the job unchanged; with the defaults the scan gets three attempts and
    /// no cancellation.
    /// </summary>
    public async Task<IEnumerable<AclEntry>> GetMoteArray(IESeriesNfcDevice eSeries, IEnumerable<DeviceIdentifier> devices, int attempts = 3, CancellationToken cancellationToken = default)
    {
        var job = new GetMoteArrayJob(eSeries, devices, attempts, cancellationToken);
        
        NfcAdapter.Enqueue(job);

        try
        {
            return await job.Task;
        }
        catch (OperationCanceledException)
        {
            // On cancellation the method does not throw but returns whatever the job holds in
            // Result at that moment, so a scan cut short by a timeout still yields a value.
            return job.Result;
        }
    }
    
    public async Task<IEnumerable<AclEntry>> GetMoteArray(IESeriesNfcDevice eSeries, TimeSpan timeSpan, int attempts, CancellationToken cancellationToken)
    {
        // The time limit and the caller's token are linked, so the scan stops at whichever comes
        // first; a 5 second span ends it after 5 seconds even if the caller never cancels.
        var cts = new CancellationTokenSource(timeSpan);
        var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
        cancellationToken = linkedCts.Token;

        // A single default-constructed DeviceIdentifier is passed as the device list.
        return await GetMoteArray(eSeries, new[] { new DeviceIdentifier() }, attempts, cancellationToken);
    }

    public async Task<AclEntry> FindMoteInArray(IESeriesNfcDevice eSeries, DeviceIdentifier sensor, TimeSpan maxTimeout, CancellationToken cancellationToken)
    {
        var cts = new CancellationTokenSource(maxTimeout);
        var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, cts.Token);
        cancellationToken = linkedCts.Token;

        try
        {
            // Each pass queues a fresh single-attempt scan filtered to this sensor, looping until
            // the sensor shows up or the linked token is cancelled by maxTimeout or the caller.
            // There is no delay between passes beyond the time each job takes.
            while (!linkedCts.Token.IsCancellationRequested)
            {
                var job = new GetMoteArrayJob(eSeries, new[] { sensor }, 1, cancellationToken);
                NfcAdapter.Enqueue(job);

                IEnumerable<AclEntry> results;
                try
                {
                    results = await job.Task;
                }
                catch (Exception)
                {
                    // Any failure of one pass, not only cancellation, falls back to the job's
                    // Result so the loop can still check it and continue.
                    results = job.Result;
                }

                // results may be null, hence the null-conditional; entries are matched to the
                // sensor with DeviceIdentifier's == operator.
                var result = results?.FirstOrDefault(x => x.DeviceIdentifier == sensor);

                if (result != null)
                {
                    return result;
                }
            }

            // Both this return and the catch below give null, so a timeout or caller cancellation
            // looks the same as the sensor never being found.
            return null;
        }
        catch (OperationCanceledException)
        {
            return null;
        }
    }

    public async Task<bool> AddAclEntry(IESeriesNfcDevice eSeries, byte[] macAddress, CancellationToken cancellationToken)
    {
        var job = new AddAclEntryJob(eSeries, macAddress, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    public async Task<bool> DeleteAclEntry(IESeriesNfcDevice eSeries, byte[] macAddress, CancellationToken cancellationToken)
    {
        var job = new DeleteAclEntryJob(eSeries, macAddress, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    public async Task<IEnumerable<SensorReading>> GetProximityData(IESeriesNfcDevice eSeries, DeviceIdentifier sensorDeviceIdentifier,
        CancellationToken cancellationToken)
    {
        var job = new GetProximityDataJob(eSeries, sensorDeviceIdentifier, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    public async Task<IEnumerable<SensorReading>> GetAnalogData(IESeriesNfcDevice eSeries, DeviceIdentifier sensorDeviceIdentifier,
        CancellationToken cancellationToken)
    {
        var job = new GetAnalogDataJob(eSeries, sensorDeviceIdentifier, cancellationToken);
        NfcAdapter.Enqueue(job);
        return await job.Task;
    }

    // Find out if there are sensors currently connected to the device
    public async Task<IEnumerable<ISensorIdentifier>> GetConnectedSensors(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        // Get the sensors from the device
        var sensors = new List<ISensorIdentifier>();
        // The mote array is read with a 5 second limit and a single attempt. Because that call
        // returns the job's Result on cancellation, a slow scan still yields entries instead of
        // throwing.
        var results = await GetMoteArray(eSeries, TimeSpan.FromSeconds(5), 1, cancellationToken);

        foreach (var result in results)
        {
            // A cancelled lookup only skips that entry; any other exception leaves the method.
            try
            {
                // Unit info is requested per ACL entry, addressed by that entry's
                // DeviceIdentifier, and every entry the job returns is collected.
                var job = new GetUnitInfoJob(eSeries, result.DeviceIdentifier, cancellationToken);
                NfcAdapter.Enqueue(job);

                var unitInfo = await job.Task;

                sensors.AddRange(unitInfo);
            }
            catch (OperationCanceledException e)
            {

            }
        }

        // Non-sensor models are dropped only after all lookups. If nothing remains, nothing is
        // logged and an empty list is returned.
        sensors = sensors.Where(x => UnitInfo.Models.IsSensor(x.Model)).ToList();

        foreach (var x in sensors)
        {
            Serilog.Log.Information($"Found {x.Model} {x.SerialNumber} (Component: {x.DeviceIdentifier.Component}, Instance: {x.DeviceIdentifier.Instance}, LocationPrefix: {x.DeviceIdentifier.LocationPrefix}, LocationNumber: {x.DeviceIdentifier.LocationNumber})");
        }

        return sensors;
    }


    public async Task<DeviceSimInfo> GetDeviceSimInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var deviceSimInfo = new DeviceSimInfo();

        try
        {
            // The three reads are queued and awaited one after another in the order IMEI, CCID,
            // then IMSI; each starts only after the previous one has finished.
            var getImeiJob = new GetImeiJob(eSeries, cancellationToken);
            NfcAdapter.Enqueue(getImeiJob);
            deviceSimInfo.IMEI = await getImeiJob.Task;

            var getCcidJob = new GetCcidJob(eSeries, cancellationToken);
            NfcAdapter.Enqueue(getCcidJob);
            deviceSimInfo.CCID = await getCcidJob.Task;

            var getImsiJob = new GetImsiJob(eSeries, cancellationToken);
            NfcAdapter.Enqueue(getImsiJob);
            deviceSimInfo.ISMI = await getImsiJob.Task;
        }
        catch (Exception ex)
        {
        }

        // Any exception stops the sequence and is swallowed. The caller gets the fields read
        // before the failure and defaults for the rest; for example, only IMEI is set if the CCID
        // read fails.
        return deviceSimInfo;
    }

    public async Task<string> RequestDeviceCallIn(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new RequestCallInJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);

        return await job.Task;
    }

    public async Task<DeviceCellInfo> GetCellInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var cellInfo = new DeviceCellInfo();

        var job = new GetCellInfoJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);
        // The job's result must be a List<string> for this cast.
        var cellInfoList = (List<string>)await job.Task;

        // Values are mapped by position: APN, then primary DNS, then secondary DNS. With a null
        // list or fewer than three entries the returned object keeps its defaults, and entries
        // after the third are ignored.
        if (cellInfoList != null && cellInfoList.Count() >= 3)
        {
            cellInfo.APN = cellInfoList[0];
            cellInfo.PrimaryDNS = cellInfoList[1];
            cellInfo.SecondaryDNS = cellInfoList[2];
        }
        return cellInfo;
    }

    public async Task<GNSSResult> RequestGNSSFix(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new GetGNSSFixJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);

        return await job.Task;
    }

    public async Task<string> RequestFirmwareVersion(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new GetFirmwareVersionJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);

        return await job.Task;
    }

    public async Task<List<string>> RequestActiveFileList(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        var job = new GetFileListJob(eSeries, cancellationToken);
        NfcAdapter.Enqueue(job);

        return await job.Task;
    }
}
