/*
 * Declares NFC helper operations: checking availability, resetting the adapter, connecting,
 * wrapping an INfcDevice as an IESeriesNfcDevice, and reading unit info.
 */
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    public interface INfcHelper
    {
        bool IsNfcAvailable();
        void ResetNfcAdapter();
        /// <summary>
        /// May yield null when no device connects.
        /// </summary>
        public Task<INfcDevice?> FindAndConnectAsync(CancellationToken cancellationToken);
        public IESeriesNfcDevice GetESeriesDevice(INfcDevice nfcDevice);
        Task<UnitInfo> GetUnitInfoAsync(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);
    }
}
