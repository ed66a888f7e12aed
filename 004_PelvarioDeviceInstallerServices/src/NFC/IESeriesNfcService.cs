using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Operations shared by managers and sensors. IESeriesNfcDeviceService and
    /// IESeriesNfcSensorService both extend this interface. Every call takes an eSeries wrapper
    /// produced from a connected INfcDevice, plus a token that lets the UI thread cancel the NFC
    /// action. EnsureActivated and EnsureDeactivated report the outcome as a bool. Clear returns
    /// only a Task, so it reports no result. Reset returns the StartupInfo the device sends back.
    /// </summary>
    public interface IESeriesNfcService
    {
        /// <summary>
        /// Gets the device's manufacturing information
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>Unit info object on success, otherwise null</returns>
        Task<UnitInfo> GetUnitInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Determines whether the device has been activated.
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True if activated, otherwise false</returns>
        Task<bool> EnsureActivated(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Determines whether the device has been deactivated.
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True if deactivated, otherwise false</returns>
        Task<bool> EnsureDeactivated(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Sets the device identifier on the eSeries device
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="deviceIdentifier">Device identifier to set</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True on success, otherwise false</returns>
        Task<bool> SetDeviceIdentifier(IESeriesNfcDevice eSeries, DeviceIdentifier deviceIdentifier, CancellationToken cancellationToken);

        /// <summary>
        /// Clears communications with the last paired devices.
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        Task Clear(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Performs a manual network reset
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>The startup info reported by the device</returns>
        public Task<StartupInfo> Reset(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);
    }
}
