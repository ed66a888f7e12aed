/*
 * Facade over the NFC adapter, the E-series device factory and the device service. It checks
 * availability, finds and connects a tag, wraps a connected tag as an E-series device and reads
 * its unit info. GetESeriesDevice takes the tag returned by FindAndConnectAsync, and its result is
 * what GetUnitInfoAsync expects.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.NFC;

public class NfcHelper : INfcHelper
{
    private INfcAdapter _nfcAdapter;
    private IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
    private IESeriesNfcDeviceService _deviceService;

    public NfcHelper(INfcAdapter nfcAdapter, IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory, IESeriesNfcDeviceService deviceService)
    {
        _nfcAdapter = nfcAdapter;
        _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
        _deviceService = deviceService;
    }

    public bool IsNfcAvailable()
    {
        return _nfcAdapter.IsAvailable();
    }

    public void ResetNfcAdapter()
    {
        // Does nothing if no adapter was supplied.
        _nfcAdapter?.Reset();
    }

    public async Task<INfcDevice> FindAndConnectAsync(CancellationToken cancellationToken)
    {
        return await _nfcAdapter.FindAndConnect(cancellationToken);
    }

    public IESeriesNfcDevice GetESeriesDevice(INfcDevice nfcDevice)
    {
        return _eSeriesNfcDeviceFactory(nfcDevice);
    }

    public async Task<UnitInfo> GetUnitInfoAsync(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
    {
        try
        {
            return await _deviceService.GetUnitInfo(eSeries, cancellationToken);
        }
        catch (Exception e)
        {
            // Any failure, including cancellation, becomes null. A null result therefore cannot be
            // told apart from a tag with no matching model.
            return null;
        }
    }
}
