/*
 * Combines local storage (the DAOs) and the remote device and asset APIs to serve devices, sensors
 * and sensor readings to callers as resource objects. Reads build RemoteResource or
 * PagedRemoteResource instances from load, fetch, save and shouldFetch delegates, and each API
 * response is mapped through AutoMapper before it is stored or returned. Asset changes update the
 * local device in memory, hand back a Loading resource, and finish on a background task that moves
 * the resource to Success or error. Sensor reads merge in the readings kept by the readings DAO,
 * and two events tell subscribers when a label changes or readings are saved.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using AutoMapper;
using Newtonsoft.Json;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Data.Repositories
{
	/// <summary>
	/// Also acts as the equality comparer for search results; GetDevices passes this instance to
	/// its paged resource.
	/// </summary>
	public class DevicesRepository : IDevicesRepository, IEqualityComparer<DeviceSearchDto>
	{
		private readonly IDevicesDao _dao;
		private readonly ISensorsReadingsDao _sensorsReadingsDao;
		private readonly IDevicesApiClient _devicesApi;
		private readonly IAssetsApiClient _assetsApi;
		private readonly IMapper _mapper;

		public event EventHandler<Sensor> SensorLabelUpdated;
		public event EventHandler<IDictionary<string, List<SensorReading>>> SensorReadingsUpdated;


		public DevicesRepository(	IDevicesDao dao,
									ISensorsReadingsDao sensorsReadingsDao,
									IDevicesApiClient devicesApi, 
									IAssetsApiClient assetsApi, 
									IMapper mapper)
		{
			_dao = dao;
			_sensorsReadingsDao = sensorsReadingsDao;
			_devicesApi = devicesApi;
			_assetsApi = assetsApi;
			_mapper = mapper;
		}

		public IResource<Device> GetDevice(int accountId, string workspace, string serialNumber,
			bool forceFetch = false, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Whether to fetch depends only on forceFetch, never on the local copy; fetched data
			// passes through KeepInstallPlace before SaveDevice stores it.
			return new RemoteResource<Device, AdsDeviceDto>(load: () => _dao.LoadDevice(serialNumber),
				fetch: (ct) => _devicesApi.RetrieveDevice(accountId, workspace, serialNumber, ct),
				save: (remote) => _dao.SaveDevice(KeepInstallPlace(Map(remote))),
				shouldFetch: (local) => forceFetch)
				.AsResource(cancellationToken);
		}

		/// <summary>
		/// A fetched device carries no side or location: while it stays on the same asset, it keeps
		/// the stored ones.
		/// </summary>
		private Device KeepInstallPlace(Device fetched)
		{
			// This load must run before the caller saves, or the stored place would already be
			// overwritten. Example: stored AssetId 7, Location "Roof"; fetched AssetId 7 with both
			// fields null keeps "Roof". If the fetched AssetId is 8, or only one field is null,
			// nothing is copied.
			var stored = _dao.LoadDevice(fetched.SerialNumber);
			if (stored != null && stored.AssetId == fetched.AssetId && fetched.Location == null && fetched.Side == null)
			{
				fetched.Location = stored.Location;
				fetched.Side = stored.Side;
			}
			return fetched;
		}

		/// <summary>
		/// Reads local storage only and wraps the result as already succeeded; no remote fetch is
		/// made.
		/// </summary>
		public IResource<Device> GetDevice(int assetId, CancellationToken cancellationToken = new CancellationToken())
		{
			var result = _dao.LoadDevice(assetId);
			return new Resource<Device>(result, ResourceState.Success);
		}

		public IEnumerable<Device> LoadDevices(int accountId)
		{
			return _dao.LoadDevices(accountId);
		}

		public IPagedResource<Device> GetDevices(int accountId, string searchQuery = null,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The paged resource supplies skip and take, 50 per page, and each fetched page is
			// mapped and saved locally.
			return new PagedRemoteResource<Device, DeviceSearchDto>(pageSize: 50,
				fetch: async (skip, take, ct) =>
				{
					var response = await _devicesApi.RetrieveDevices(accountId, searchQuery, skip, take, ct);
					return response;
				},
				save: (remote) => _dao.SaveDevices(Map(remote)), this)
				.AsResource(cancellationToken);
		}

		/// <summary>
		/// A null device is ignored, and a save failure is only logged, so the caller is not told
		/// the save failed.
		/// </summary>
		public void UpdateDeviceLocally(Device device)
		{
			if (device != null)
			{
				try
				{
					_dao.SaveDevice(device);
				}
				catch (Exception e)
				{
					Log.Error(e, "An error occurred saving this device");
				}
			}
		}

		public IResource<Device> SetAssetName(int accountId, string workspace, string serialNumber, string assetName,
			string location = "", string side = "", CancellationToken cancellationToken = default(CancellationToken))
		{
			var device = _dao.LoadDevice(serialNumber);

			device.AssetName = assetName; // update asset name but wait until backend validates before making full replacement

			// Returned right away in the Loading state, holding the in-memory device whose name
			// has already changed but is not yet saved.
			var resource = new Resource<Device>(device, ResourceState.Loading);

			// Not awaited: the API call and the save run in the background, and the result arrives
			// through the resource.
			Task.Run(async () =>
			{
				try
				{
					// A null or empty name skips the API and clears the asset link (name null,
					// AssetId 0) before saving.
					if (!String.IsNullOrEmpty(assetName))
					{
						var asset = await _assetsApi.CreateAssetAsync(
							accountId,
							workspace,
							new AssetCreateRequest
							{
								AccountId = device.AccountId,
								Active = true,
								AssetName = assetName,
								Location = location,
								Side = side,
								DeviceSerial = device.SerialNumber
							},
							cancellationToken
						);

						device.AssetName = asset.AssetName; // validated; set device asset name

						// If the created asset has no id, the device keeps its previous AssetId.
						if (asset.AssetId.HasValue)
							device.AssetId = asset.AssetId.Value; // update asset id
					}
					else
					{
						device.AssetName = null; // clear asset name
						device.AssetId = 0; // clear asset id
					}

					resource.SetData(_dao.SaveDevice(device), ResourceState.Success);
				}
				catch (ApiException e)
				{
					// An ApiException goes to the resource and is then rethrown, faulting the
					// background task; any other exception is logged and only reported to the
					// resource.
					resource.OnError(e);
					throw;
				}
				catch (Exception e)
				{
					Log.Error(e, "Unable to set asset name");
					resource.OnError(e);
				}
			}, cancellationToken);

			return resource;
		}

		public IResource<Device> SetAsset(AssetDto assetDto, string serialNumber,
			CancellationToken cancellationToken = default(CancellationToken), bool needsUiRefresh = false)
		{
			var device = _dao.LoadDevice(serialNumber);

			// AssetId must have a value; .Value throws on a null id before any resource is
			// created.
			device.AssetId = assetDto.AssetId.Value;
			device.AssetName = assetDto.AssetName;
			device.NeedsUIRefresh = needsUiRefresh;

			var resource = new Resource<Device>(device, ResourceState.Loading);

			// Only the local save runs in the background; this path makes no API call.
			Task.Run(() =>
			{
				try
				{
					resource.SetData(_dao.SaveDevice(device), ResourceState.Success);
				}
				catch (Exception e)
				{
					Log.Error(e, "Unable to replace asset");
					resource.OnError(e);
				}
			}, cancellationToken);

			return resource;
		}

		public async Task<INetworkCredentials> PostNetworkCredentials(int accountId, string workspace,
			string serialNumber, DeviceIdentifier deviceIdentifier, int? networkId = null, string joinKey = null, CancellationToken cancellationToken = default(CancellationToken))
		{
			// Each identifier part is passed to the API as an int.
			return await _devicesApi.GenerateNetworkCredentialsAsync(accountId, workspace, serialNumber,
				(int)deviceIdentifier.LocationPrefix,
				(int)deviceIdentifier.LocationNumber,
				(int)deviceIdentifier.Component,
				(int)deviceIdentifier.Instance,
				networkId,
				joinKey,
				cancellationToken);
		}

		public IResource<IEnumerable<Sensor>> GetSensors(int accountId, string workspace, string deviceSerialNumber,
			CancellationToken cancellationToken)
		{
			// load returns null and shouldFetch is always true, so every call goes to the API. The
			// save delegate maps and merges readings but does not persist the sensors.
			return new RemoteResource<IEnumerable<Sensor>, ICollection<SensorRouteDto>>(load: () => null,
					fetch: async (ct) => await _devicesApi.SensorsAsync(accountId, workspace, deviceSerialNumber, ct),
					save: (remote) =>
					{
						var sensors = Map(remote);
						foreach (var sensor in sensors)
						{
							// Stored readings come first, then fetched ones; duplicates are kept.
							// Example: stored [r1, r2] plus fetched [r3] gives [r1, r2, r3].
							var existingReadings = _sensorsReadingsDao.LoadSensorReadings(sensor.SerialNumber) ?? new List<SensorReading>();
							sensor.SensorReadings = existingReadings.Concat(sensor.SensorReadings ?? new List<SensorReading>()).ToList();
						}
						return sensors;
					},
					shouldFetch: (local) => true)
				.AsResource(cancellationToken);
		}

		public IResource<Sensor> GetSensor(int accountId, string workspace, string deviceSerialNumber, Sensor sensor,
			CancellationToken cancellationToken = default(CancellationToken))
		{
			// The caller's sensor is the local value, and its SerialNumber selects what to fetch;
			// the fetched copy always replaces it once readings are merged.
			return new RemoteResource<Sensor, SensorRouteDto>(load: () => sensor,
					fetch: async (ct) => 
					{						
						return await _devicesApi.GetSensorByDeviceAndSerialNumberAsync(accountId, workspace, deviceSerialNumber, sensor.SerialNumber,
							ct);
					},
					save: (remote) =>
					{						
						var mappedRemote = Map(remote);
						var existingReadings = _sensorsReadingsDao.LoadSensorReadings(mappedRemote.SerialNumber) ?? new List<SensorReading>();
						mappedRemote.SensorReadings = existingReadings.Concat(mappedRemote.SensorReadings ?? new List<SensorReading>()).ToList();
						return mappedRemote;
					},
					shouldFetch: (local) => true)
				.AsResource(cancellationToken);
		}

		public IResource<Sensor> AddSensor(int accountId, string workspace, string deviceSerialNumber,
			ISensorIdentifier sensorIdentifier, ushort networkId, string joinKey, CancellationToken cancellationToken)
		{
			// Unpacks the identifier into the explicit route call.
			return AddSensorRoute(accountId, workspace, deviceSerialNumber, sensorIdentifier.SerialNumber,
				sensorIdentifier.Model, sensorIdentifier.DeviceIdentifier, networkId, joinKey, cancellationToken);
		}

		public IResource<Sensor> AddSensorRoute(int accountId, string workspace, string deviceSerialNumber,
			string sensorSerialNumber, string sensorModel, DeviceIdentifier deviceIdentifier, ushort networkId, string joinKey, CancellationToken cancellationToken)
		{
			// Creates the route on the server with no label; nothing is loaded or stored locally,
			// and the created sensor is only mapped.
			return new RemoteResource<Sensor, SensorRouteDto>(load: () => null,
					fetch: async (ct) =>
					{
						return await _devicesApi.PostSensorAsync(accountId, workspace, deviceSerialNumber,
							new SensorCreateAction
							{
								SensorSerialNumber = sensorSerialNumber,
								SensorModel = sensorModel,
								JoinKey = joinKey,
								NetworkId = networkId,
								LocationPrefix = (int)deviceIdentifier.LocationPrefix,
								LocationNumber = (int)deviceIdentifier.LocationNumber,
								Component = (int)deviceIdentifier.Component,
								Instance = (int)deviceIdentifier.Instance,
								Label = null
							}, ct);
					},
					save: (remote) =>
					{						
						return Map(remote);
					},
					shouldFetch: (local) => true)
				.AsResource(cancellationToken);
		}

		public void AddSensorReadings(IDictionary<string, List<SensorReading>> sensorReadings)
		{
			try
			{
				// Each key is stored with its list, the same key LoadSensorReadings later looks up
				// by sensor serial number.
				foreach (var reading in sensorReadings)
				{
					_sensorsReadingsDao.SaveSensorReading(reading.Key, reading.Value);
				}

				// Raised only after every entry is saved; if one save throws, later entries are
				// skipped, no event fires, and the error is only logged.
				SensorReadingsUpdated?.Invoke(this, sensorReadings);
			}
			catch (Exception e)
			{
				Log.Error(e, "Could not persist Sensor Readings");
			}
		}

		public async Task UpdateSensorLabelAsync(int accountId, string workspace, Sensor sensor, string label)
		{
			// The label changes in memory and listeners are told before the patch is sent, so they
			// see the new label even if the patch fails.
			sensor.Label = label;
			SensorLabelUpdated?.Invoke(this, sensor);
			// A JSON Patch replace operation on /label; the account id is sent as a string here.
			await _devicesApi.PatchSensorAsync(sensor.SerialNumber, accountId.ToString(), workspace, new[]
			{
				new Microsoft.AspNetCore.JsonPatch.Operations.Operation("replace", "/label", String.Empty, label)
			});
		}

		public async Task<string> SensorAssociatedDevice(int accountId, string workspace, string sensorSerial)
		{
			try
			{
				// A null response yields null, the same as a 404; any other API error is rethrown.
				var sensorResult = await _devicesApi.GetSensorBySerialNumberAsync(accountId, workspace, sensorSerial);
				return sensorResult?.DeviceSerial;
			}
			catch (ApiException e)
			{
				if (e.StatusCode == 404)
				{
					return null;
				}
				else
				{
					throw;
				}
			}

		}
       
	    /// <summary>
	    /// Two search results match when their SerialNumbers are equal; two nulls match, and a null
	    /// never matches a non-null.
	    /// </summary>
	    bool IEqualityComparer<DeviceSearchDto>.Equals(DeviceSearchDto x, DeviceSearchDto y)
	    {
	        if (x != null)
	        {
	            return x.SerialNumber == y?.SerialNumber;
	        }
	        return y == null;
	    }

	    int IEqualityComparer<DeviceSearchDto>.GetHashCode(DeviceSearchDto obj)
	    {
            // The hash comes from AssetId, and a null object or null AssetId hashes to 0.
            return obj?.AssetId?.GetHashCode() ?? 0;
	    }

		/// <summary>
		/// The Map overloads differ only in the source and target types passed to AutoMapper.
		/// </summary>
		private Device Map(AdsDeviceDto remote)
		{
			return _mapper.Map<AdsDeviceDto, Device>(remote);
		}

		private Device Map(DeviceSearchDto remote)
		{
			return _mapper.Map<DeviceSearchDto, Device>(remote);
		}

		private IEnumerable<Device> Map(IEnumerable<AdsDeviceDto> remote)
		{
			return _mapper.Map<IEnumerable<AdsDeviceDto>, IEnumerable<Device>>(remote);
		}

		private IEnumerable<Device> Map(IEnumerable<DeviceSearchDto> remote)
		{
			return _mapper.Map<IEnumerable<DeviceSearchDto>, IEnumerable<Device>>(remote);
		}

		private Sensor Map(SensorRouteDto remote)
		{
			return _mapper.Map<SensorRouteDto, Sensor>(remote);
		}

		private IEnumerable<Sensor> Map(IEnumerable<SensorRouteDto> remote)
		{
			return _mapper.Map<IEnumerable<SensorRouteDto>, IEnumerable<Sensor>>(remote);
		}
	}
}
