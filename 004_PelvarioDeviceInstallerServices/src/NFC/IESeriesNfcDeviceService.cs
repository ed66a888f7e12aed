using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.NFC
{
    /// <summary>
    /// Defines expected behaviors that the global service implementation should expose to the
    /// rest of the application.
    /// </summary>
    public interface IESeriesNfcDeviceService : IESeriesNfcService
    {
        /// <summary>
        /// Gets the wireless network information for the manager
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>Manager network info object on success, otherwise null</returns>
        Task<ManagerNetworkInfo> GetManagerNetworkInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Sets the wireless information for the manager
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="networkInfo">Manager network info object</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True to indicate a successful write, otherwise false</returns>
        Task<bool> SetManagerNetworkInfo(IESeriesNfcDevice eSeries, ManagerNetworkInfo networkInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Enables the wireless network forming mode
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True to indicate the action has been completed, otherwise false</returns>
        Task<bool> EnableNetworkFormingMode(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the mote array up to the given number of attempts
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="devices">The collection of mote identifiers to verify</param>
        /// <param name="attempts">Number of times to attempt the read</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>Collection of ACL entries on success, otherwise null</returns>
        Task<IEnumerable<AclEntry>> GetMoteArray(IESeriesNfcDevice eSeries, IEnumerable<DeviceIdentifier> devices, int attempts, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the mote array while waiting for the given response time from the eSeries device
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="responseTime">Response time from the eSeries device</param>
        /// <param name="attempts">Number of times to attempt the read</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>Collection of ACL entries on success, otherwise null</returns>
        Task<IEnumerable<AclEntry>> GetMoteArray(IESeriesNfcDevice eSeries, TimeSpan responseTime, int attempts, CancellationToken cancellationToken);

        /// <summary>
        /// Repeatedly checks the mote array for the given sensor
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="sensor">Device identifier with the serial number of the sensor to locate</param>
        /// <param name="maxTime">Max time to keep searching before returning a failed result</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>The ACL entry reported by the device</returns>
        Task<AclEntry> FindMoteInArray(IESeriesNfcDevice eSeries, DeviceIdentifier sensor, TimeSpan maxTime, CancellationToken cancellationToken);

        /// <summary>
        /// Writes the given mac address into the mote array
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="macAddress">Mac address to write</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True on success, otherwise false</returns>
        Task<bool> AddAclEntry(IESeriesNfcDevice eSeries, byte[] macAddress, CancellationToken cancellationToken);

        /// <summary>
        /// Deletes the given mac address from the mote array
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="macAddress">Mac address to delete</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        /// <returns>True on success, otherwise false</returns>
        Task<bool> DeleteAclEntry(IESeriesNfcDevice eSeries, byte[] macAddress, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the analog values from the given sensor device
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="sensorDeviceIdentifier">Identifier of the sensor from which to read</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        Task<IEnumerable<SensorReading>> GetAnalogData(IESeriesNfcDevice eSeries, DeviceIdentifier sensorDeviceIdentifier, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the analog values and proximity reads from the given sensor device
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <param name="sensorDeviceIdentifier">Identifier of the sensor from which to read</param>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        Task<IEnumerable<SensorReading>> GetProximityData(IESeriesNfcDevice eSeries, DeviceIdentifier sensorDeviceIdentifier, CancellationToken cancellationToken);

        /// <summary>
        /// Reads the manager's connected sensors
        /// </summary>
        /// <param name="eSeries">eSeries device</param>
        /// <returns>The identifiers of the connected sensors</returns>
        /// <param name="cancellationToken">
        /// Cancellation token allows the nfc action to be cancelled from the UI thread
        /// </param>
        Task<IEnumerable<ISensorIdentifier>> GetConnectedSensors(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Get's the device's SIM card information
        /// </summary>
        /// <returns>The Device SIM information</returns>
        Task<DeviceSimInfo> GetDeviceSimInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Requests the device's callin number
        /// </summary>
        /// <returns>The device's callin number</returns>
        Task<string> RequestDeviceCallIn(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the device's cell tower connection information
        /// </summary>
        /// <returns>The device's Cell Tower connection information</returns>
        Task<DeviceCellInfo> GetCellInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Performs a GNSS fix request.
        /// </summary>
        /// <returns>Test result for success or failure information.</returns>
        Task<Jobs.GNSSResult> RequestGNSSFix(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the device's firmware version.
        /// </summary>
        /// <returns>The device's firmware version</returns>
        Task<string> RequestFirmwareVersion(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);

        /// <summary>
        /// Gets the active file list from the device.
        /// </summary>
        /// <returns>The active file list with the filenames</returns>
        Task<List<string>> RequestActiveFileList(IESeriesNfcDevice eSeries, CancellationToken cancellationToken);
    }
}
