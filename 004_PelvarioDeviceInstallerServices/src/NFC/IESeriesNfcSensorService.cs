using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Defines expected behaviors that the global service implementation should expose to the
    /// rest of the application.
    /// </summary>
    public interface IESeriesNfcSensorService : IESeriesNfcService
    {
        /// <summary>
        /// Updates the MoteNetworkInfo on a Sensor.
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="networkInfo">Populated network info object</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True on success, otherwise false</returns>
        Task<bool> SetMoteNetworkInfo(IESeriesNfcDevice eSeries, MoteNetworkInfo networkInfo, CancellationToken cancellationToken);


        /// <summary>
        /// Gets the MoteNetworkInfo on a Sensor.
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>The mote network info on success, otherwise null</returns>
        Task<MoteNetworkInfo> GetMoteNetworkInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the unique nfc mac address from the ESeries device.
        /// </summary>
        /// <returns>The mac address on success, otherwise null</returns>
        Task<byte[]> GetMacAddress(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);
    }
}
