using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Resources;

namespace Pelvario.DeviceInstaller.Services.Data.Repositories
{
    /// <summary>
    /// Device, sensor and reading access that combines server calls with a local cache. Methods
    /// returning IResource hand back proxies whose State and Data change while the work is still
    /// running.
    /// </summary>
    public interface IDevicesRepository
    {
        /// <summary>
        /// Event argument is the Sensor object itself; UpdateSensorLabelAsync is the label
        /// operation on this interface.
        /// </summary>
        event EventHandler<Sensor> SensorLabelUpdated;
        /// <summary>
        /// Readings are keyed by a sensor string, the same shape that AddSensorReadings accepts.
        /// </summary>
        event EventHandler<IDictionary<string, List<SensorReading>>> SensorReadingsUpdated;

        /// <summary>
        /// Retrieves devices by account ID that optionally match a given search query.
        /// If a valid search query is supplied to the function the resulting set of
        /// devices will be limited to those whose serial numbers contain the given
        /// search query as a substring.
        /// 
        /// Devices retrieved by this method will be persisted in persistent storage
        /// for later retrieval without the need to query the server if the server
        /// is not accessible.
        /// </summary>
        IPagedResource<Device> GetDevices(int accountId, string? searchQuery = null, CancellationToken cancellationToken = default);

        /// <summary>
        /// Obtains a device asynchronously by account ID, workspace, and serial number.
        /// 
        /// Devices obtained with this method will be persisted locally as discussed in
        /// the documentation for <see cref="GetDevices(int, string, System.Threading.CancellationToken)" />.
        /// Additionally, if the device does not exist locally
        /// or the <paramref name="forceFetch" /> parameter is <c>true</c> the device
        /// will be fetched from the server.
        /// </summary>
        /// <param name="accountId">
        /// Account ID associated with the device.
        /// </param>
        /// <param name="workspace">
        /// Name of the workspace associated with a device.
        /// </param>
        /// <param name="serialNumber">
        /// Unique serial number value associated with a device.
        /// </param>
        /// <param name="forceFetch">
        /// Boolean flag indicating whether or not a device should be fetched from
        /// the server to replace the local record, which is cached in persistent
        /// storage.
        /// </param>
        /// <param name="cancellationToken">
        /// Token that can be used to request that the device fetch operation be cancelled.
        /// </param>
        /// <returns>
        /// Returns a <see cref="IResource"/> object (more precisely one implementing
        /// the <see cref="IResource{Device}"/> interface) that serves as a proxy to
        /// represent the result of an ongoing device fetch.
        /// </returns>
        IResource<Device> GetDevice(int accountId, string workspace, string serialNumber,
            bool forceFetch = false, CancellationToken cancellationToken = default);

        /// <summary>
        /// Looks a device up by asset ID alone, with no account or workspace. Unlike the
        /// serial-number overload it has no forceFetch flag.
        /// </summary>
        IResource<Device> GetDevice(int assetId, CancellationToken cancellationToken = default);

        /// <summary>
        /// Location and side default to empty strings, not null.
        /// </summary>
        IResource<Device> SetAssetName(int accountId, string workspace, string serialNumber, string assetName,
            string location = "", string side = "", CancellationToken cancellationToken = default);

        /// <summary>
        /// The cancellation token comes before needsUiRefresh, so a positional call that sets
        /// needsUiRefresh must also pass a token. Use a named argument to avoid this.
        /// </summary>
        IResource<Device> SetAsset(AssetDto assetDto, string serialNumber, CancellationToken cancellationToken = default,
            bool needsUiRefresh = false);

        /// <summary>
        /// Returns a Task rather than an IResource, so callers await the credentials instead of
        /// watching State. NetworkId and joinKey default to null.
        /// </summary>
        Task<INetworkCredentials> PostNetworkCredentials(int accountId, string workspace, string serialNumber,
            DeviceIdentifier deviceIdentifier, int? networkId = null, string joinKey = null,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Obtains the sensors asynchronously of a given device by account ID, workspace, and serial number.
        /// </summary>
        /// <param name="accountId">
        /// Account ID associated with the device.
        /// </param>
        /// <param name="workspace">
        /// Name of the workspace associated with the device.
        /// </param>
        /// <param name="deviceSerialNumber">
        /// Unique serial number value associated with a device.
        /// </param>
        /// <param name="cancellationToken">
        /// Token that can be used to request that the sensors fetch operation be cancelled.
        /// </param>
        /// <returns>
        /// Returns a <see cref="IResource"/> object that serves as a proxy to
        /// represent the result of an ongoing sensors fetch.
        /// </returns>
        IResource<IEnumerable<Sensor>> GetSensors(int accountId, string workspace, string deviceSerialNumber,
            CancellationToken cancellationToken = default);

        /// <summary>
        /// Gets the sensor details
        /// </summary>
        IResource<Sensor> GetSensor(int accountId, string workspace, string deviceSerialNumber, Sensor sensor,
            CancellationToken cancellationToken = default);


        /// <summary>
        /// Adds a sensor to a device
        /// </summary>
        IResource<Sensor> AddSensor(int accountId, string workspace, string deviceSerialNumber, ISensorIdentifier sensorIdentifier, ushort networkId, string joinKey, CancellationToken cancellationToken = default);

        /// <summary>
        /// Updates the sensor readings locally
        /// </summary>
        /// <param name="sensorReadings">Readings keyed by sensor</param>
        void AddSensorReadings(IDictionary<string, List<SensorReading>> sensorReadings);

        /// <summary>
        /// Task-based, unlike the resource-returning methods.
        /// </summary>
        Task UpdateSensorLabelAsync(int accountId, string workspace, Sensor sensor, string label);
        /// <summary>
        /// Gets a device given a sensor serial
        /// </summary>
        /// <returns>Device serial if the sensor is already associated with a device, otherwise null</returns>
        Task<string> SensorAssociatedDevice(int accountId, string workspace, string sensorSerial);

        /// <summary>
        /// Loads devices from cache.
        /// </summary>
        /// <returns>devices</returns>
        IEnumerable<Device> LoadDevices(int accountId);

        /// <summary>
        /// Takes an already built Device and returns nothing. It pairs with LoadDevices, which
        /// reads cached devices by account.
        /// </summary>
        void UpdateDeviceLocally(Device device);
    }
}
