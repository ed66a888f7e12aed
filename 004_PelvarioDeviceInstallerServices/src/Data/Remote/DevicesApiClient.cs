/*
 * Wraps each devices API endpoint as a method that interpolates its arguments into a relative
 * route and hands it to SendAsync from ApiClientBase with a verb, the cancellation token and,
 * optionally, an anonymous object of values or a named body. The class keeps no state of its own;
 * the base URL and HttpClient given to the constructor are passed to the base and shared by every
 * call. Only two members do more than forward: RetrieveDevices maps take to top (take -1 sends
 * null, 0 sends 0, 20 sends 20), and GetSensorOptions builds a new list of four sensor models
 * without calling out.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.JsonPatch.Operations;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// Client of the devices API. Each member is one call; routes follow the parameter names (a body
    /// named accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_MovePutRequest is PUT to
    /// accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Move).
    /// </summary>
    public class DevicesApiClient : ApiClientBase, IDevicesApiClient
    {
        /// <summary>
        /// Adds nothing beyond the base constructor: baseUrl and httpClient go straight through,
        /// and every route below is a relative string with no leading slash.
        /// </summary>
        public DevicesApiClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>
        /// Another name for DeviceAsync with the same arguments, so both hit the same scoped device
        /// route and return AdsDeviceDto.
        /// </summary>
        public Task<AdsDeviceDto> RetrieveDevice(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            DeviceAsync(accountId, workspace, serialNumber, cancellationToken);

        /// <summary>
        /// The account's devices whose serial numbers contain searchQuery, one page; a negative take
        /// asks for all.
        /// </summary>
        public Task<DeviceSearchDtoPagedListDto> RetrieveDevices(int accountId, string searchQuery = null, int skip = 0, int take = -1, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceSearchDtoPagedListDto>(Get, $"devices", cancellationToken,
                new { skip, top = take < 0 ? (int?)null : take, accountId, deviceSerialNumber = searchQuery });

        /// <summary>
        /// The wireless sensor models a unit can be paired with (no call).
        /// </summary>
        public IList<ISensorIdentifier> GetSensorOptions() => new List<ISensorIdentifier>
        {
            new Core.Entities.Sensor { Model = UnitInfo.Models.WSN401 },
            new Core.Entities.Sensor { Model = UnitInfo.Models.WSN413 },
            new Core.Entities.Sensor { Model = UnitInfo.Models.WSN414 },
            new Core.Entities.Sensor { Model = UnitInfo.Models.WSN415 }
        };

        /// <summary>
        /// The FileType value is interpolated through its ToString, so a named member puts its name
        /// in the path and an undefined numeric value puts the number; no body or extra values are
        /// sent.
        /// </summary>
        public Task ValidateShipmentFileAsync(FileType fileType, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"cdatool/validate/{fileType}", cancellationToken);

        /// <summary>
        /// Unlike ValidateShipmentFileAsync, fileType here is a plain string placed into the path
        /// as given; the optional list of strings is the body.
        /// </summary>
        public Task ImportShipmentFileAsync(string fileType, IEnumerable<string> cdatoolImport_fileType_PostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"cdatool/import/{fileType}", cancellationToken, body: cdatoolImport_fileType_PostRequest);

        /// <summary>
        /// shipmentDate is a path segment taken as a string, so its date format is chosen by the
        /// caller and not checked here.
        /// </summary>
        public Task<SAPFileInfoDTOResultSet> GetSAPFilesInfoAsync(string shipmentDate, CancellationToken cancellationToken = default) =>
            SendAsync<SAPFileInfoDTOResultSet>(Get, $"cdatool/sapfiles/{shipmentDate}", cancellationToken);

        /// <summary>
        /// Completes with no value; fileName travels in the anonymous object rather than the path,
        /// so a null fileName still reaches the same cdatool/download route.
        /// </summary>
        public Task DownloadSAPFileAsync(string fileName = null, CancellationToken cancellationToken = default) =>
            SendAsync(Get, $"cdatool/download", cancellationToken, new { fileName });

        /// <summary>
        /// Shaped like GetSAPFilesInfoAsync: the date string is the only path segment under
        /// cdatool/logs and nothing else is sent.
        /// </summary>
        public Task<ProcessingLogEntityResultSet> GetDailyLogEntriesAsync(string date, CancellationToken cancellationToken = default) =>
            SendAsync<ProcessingLogEntityResultSet>(Get, $"cdatool/logs/{date}", cancellationToken);

        /// <summary>
        /// Creates a group under the account and workspace; the create request is the body, and if
        /// it is left at its default, SendAsync receives null as the body.
        /// </summary>
        public Task<DeviceGroupResponse> PostDeviceGroupAsync(int accountId, string workspace, DeviceGroupCreateRequest accounts_accountId_Workspaces_workspace_DevicegroupsPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups", cancellationToken, body: accounts_accountId_Workspaces_workspace_DevicegroupsPostRequest);

        /// <summary>
        /// Pages by pageSize and continuationToken rather than skip and top; name narrows the list,
        /// and all three are optional, so any of them may be null in the anonymous object.
        /// </summary>
        public Task<DeviceGroupResponseResultSet> DeviceGroupsAsync(int accountId, string workspace, string name = null, int? pageSize = default, string continuationToken = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponseResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups", cancellationToken, new { name, pageSize, continuationToken });

        /// <summary>
        /// PUT to the group's Move sub-route; the argument order here is accountId, workspace,
        /// deviceGroupId, which differs from AddDevicesToGroupAsync and the other group setters
        /// further down that take deviceGroupId first.
        /// </summary>
        public Task<DeviceGroupResponse> MoveDevicesAsync(int accountId, string workspace, string deviceGroupId, DeviceMoveRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_MovePutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Move", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_MovePutRequest);

        /// <summary>
        /// Same route as DeviceGroupAsync and DeleteDeviceGroupAsync; only the Put verb and the
        /// update body make it an update.
        /// </summary>
        public Task<DeviceGroupResponse> UpdateDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, DeviceGroupUpdateRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_PutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_PutRequest);

        /// <summary>
        /// Reads one group; the result type matches what create, update, move and resync return, so
        /// callers can handle them alike.
        /// </summary>
        public Task<DeviceGroupResponse> DeviceGroupAsync(int accountId, string workspace, string deviceGroupId, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}", cancellationToken);

        /// <summary>
        /// Returns a plain Task; the route is the same single-group route as read and update, with
        /// Delete as the verb and nothing else sent.
        /// </summary>
        public Task DeleteDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}", cancellationToken);

        /// <summary>
        /// POST to the group's Resync sub-route, with an optional resync request as the body and
        /// the group returned.
        /// </summary>
        public Task<DeviceGroupResponse> ReSyncDevicesGroupAsync(int accountId, string workspace, string deviceGroupId, DeviceGroupResyncRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ResyncPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Resync", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ResyncPostRequest);

        /// <summary>
        /// Unscoped search on the devices route; accountId and workspace travel as optional values
        /// here instead of path segments, and RetrieveDevices reuses this route with only skip,
        /// top, accountId and deviceSerialNumber.
        /// </summary>
        public Task<DeviceSearchDtoPagedListDto> DevicesAsync(int? skip = default, int? top = default, string orderBy = null, Status? status = default, int? accountId = default, string deviceSerialNumber = null, string filter = null, bool? excludeDevicesInGroups = default, string deviceGroupId = null, string modelNumber = null, bool? includeAssetName = default, bool? includeInTest = default, string workspace = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceSearchDtoPagedListDto>(Get, $"devices", cancellationToken,
                new { skip, top, orderBy, status, accountId, deviceSerialNumber, filter, excludeDevicesInGroups, deviceGroupId, modelNumber, includeAssetName, includeInTest, workspace });

        /// <summary>
        /// serialNumber is an optional value in the anonymous object, not a path segment, and a
        /// plain collection comes back instead of a paged list.
        /// </summary>
        public Task<ICollection<DeviceSearchDto>> UnattachedAsync(int accountId, string workspace, string serialNumber = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<DeviceSearchDto>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/Unattached", cancellationToken, new { serialNumber });

        /// <summary>
        /// Base device route, whose last segment is serialNumber; UpdateDeviceAsync patches it, and
        /// most device calls below append a sub-route to it.
        /// </summary>
        public Task<AdsDeviceDto> DeviceAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}", cancellationToken);

        /// <summary>
        /// Sends a list of JSON Patch Operation items as the body with the Patch verb to the route
        /// DeviceAsync reads, and returns the device.
        /// </summary>
        public Task<AdsDeviceDto> UpdateDeviceAsync(int accountId, string workspace, string serialNumber, IEnumerable<Operation> accounts_accountId_Workspaces_workspace_Devices_serialNumber_PatchRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devices_serialNumber_PatchRequest);

        /// <summary>
        /// Lists a device's sensors; GetSensorByDeviceAndSerialNumberAsync adds the sensor serial
        /// one level deeper.
        /// </summary>
        public Task<ICollection<SensorRouteDto>> SensorsAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<SensorRouteDto>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Sensors", cancellationToken);

        /// <summary>
        /// Takes two serials: serialNumber fills the device segment and sensorSerial the sensor
        /// segment beneath it, so swapping them changes the route.
        /// </summary>
        public Task<SensorRouteDto> GetSensorByDeviceAndSerialNumberAsync(int accountId, string workspace, string serialNumber, string sensorSerial, CancellationToken cancellationToken = default) =>
            SendAsync<SensorRouteDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Sensors/{sensorSerial}", cancellationToken);

        /// <summary>
        /// POST to the scoped Devices collection with the create request as the body;
        /// PostSensorAsync and InstallBatteryAsync post beneath a single device instead.
        /// </summary>
        public Task<AdsDeviceDto> PostDeviceAsync(int accountId, string workspace, DeviceCreateRequest accounts_accountId_Workspaces_workspace_DevicesPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices", cancellationToken, body: accounts_accountId_Workspaces_workspace_DevicesPostRequest);

        /// <summary>
        /// Scoped twin of DevicesAsync: accountId and workspace move into the path and drop out of
        /// the anonymous object, and status is typed Status2 rather than Status.
        /// </summary>
        public Task<DeviceSearchDtoPagedListDto> DevicesByAccountAndWorkspaceAsync(int accountId, string workspace, int? skip = default, int? top = default, string orderBy = null, Status2? status = default, string deviceSerialNumber = null, string filter = null, bool? excludeDevicesInGroups = default, string deviceGroupId = null, string modelNumber = null, bool? includeAssetName = default, bool? includeInTest = default, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceSearchDtoPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices", cancellationToken,
                new { skip, top, orderBy, status, deviceSerialNumber, filter, excludeDevicesInGroups, deviceGroupId, modelNumber, includeAssetName, includeInTest });

        /// <summary>
        /// POST to the Reset sub-route with no body or extra values; only the Task's completion
        /// reports the outcome.
        /// </summary>
        public Task LogDeviceResetAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Reset", cancellationToken);

        /// <summary>
        /// A POST whose inputs all go in the anonymous object rather than a body; each is optional,
        /// so the call can be made with only the route arguments.
        /// </summary>
        public Task<NetworkDetailsDto> GenerateNetworkCredentialsAsync(int accountId, string workspace, string serialNumber, int? locationPrefix = default, int? locationNumber = default, int? component = default, int? instance = default, int? networkId = default, string joinKey = null, CancellationToken cancellationToken = default) =>
            SendAsync<NetworkDetailsDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/NetworkCredentials", cancellationToken,
                new { locationPrefix, locationNumber, component, instance, networkId, joinKey });

        /// <summary>
        /// GET on the NetworkCredentials route that GenerateNetworkCredentialsAsync posts to, with
        /// nothing sent but the token.
        /// </summary>
        public Task<NetworkDetailsDto> GetNetworkCredentialsAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<NetworkDetailsDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/NetworkCredentials", cancellationToken);

        /// <summary>
        /// startDateTime and endDateTime are strings whose format the caller chooses, and paging is
        /// by pageSize and continuationToken; MessagesObosleteAsync sends the same six values to
        /// the unscoped route.
        /// </summary>
        public Task<DeviceMessageResultSet> MessagesAsync(int accountId, string workspace, string serialNumber, string startDateTime = null, string endDateTime = null, bool? includeRawMessage = default, string queryString = null, int? pageSize = default, string continuationToken = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceMessageResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Messages", cancellationToken,
                new { startDateTime, endDateTime, includeRawMessage, queryString, pageSize, continuationToken });

        /// <summary>
        /// Takes the same dates and paging values as MessagesAsync, minus includeRawMessage and
        /// queryString, on the Connections sub-route.
        /// </summary>
        public Task<DeviceConnectionResponseResultSet> DeviceConnectionsAsync(int accountId, string workspace, string serialNumber, string startDateTime = null, string endDateTime = null, int? pageSize = default, string continuationToken = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceConnectionResponseResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Connections", cancellationToken,
                new { startDateTime, endDateTime, pageSize, continuationToken });

        /// <summary>
        /// Returns the device's installation records as one collection; no paging values are sent.
        /// </summary>
        public Task<ICollection<DeviceInstallationDto>> DeviceInstallationsAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<DeviceInstallationDto>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Installations", cancellationToken);

        /// <summary>
        /// Unscoped eventtypes route; resourceCategory is optional and goes in the anonymous
        /// object.
        /// </summary>
        public Task<ICollection<string>> GetEventTypesAsync(string resourceCategory = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<string>>(Get, $"eventtypes", cancellationToken, new { resourceCategory });

        /// <summary>
        /// Finds a sensor by its own serial under the workspace without naming a device, unlike
        /// GetSensorByDeviceAndSerialNumberAsync.
        /// </summary>
        public Task<SensorRouteDto> GetSensorBySerialNumberAsync(int accountId, string workspace, string sensorSerial, CancellationToken cancellationToken = default) =>
            SendAsync<SensorRouteDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Sensors/{sensorSerial}", cancellationToken);

        /// <summary>
        /// accountId is a string here, unlike the int used by most members, but it is interpolated
        /// into the path the same way; the create action is the body.
        /// </summary>
        public Task<SensorRouteDto> PostSensorWithoutDeviceAsync(string accountId, string workspace, SensorCreateAction accounts_accountId_Workspaces_workspace_SensorsPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<SensorRouteDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Sensors", cancellationToken, body: accounts_accountId_Workspaces_workspace_SensorsPostRequest);

        /// <summary>
        /// sensorSerialNumber comes first, then accountId and workspace, both strings, so
        /// positional callers must follow that order; the body is a JSON Patch list and nothing is
        /// returned.
        /// </summary>
        public Task PatchSensorAsync(string sensorSerialNumber, string accountId, string workspace, IEnumerable<Operation> accounts_accountId_Workspaces_workspace_Sensors_sensorSerialNumber_PatchRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Sensors/{sensorSerialNumber}", cancellationToken, body: accounts_accountId_Workspaces_workspace_Sensors_sensorSerialNumber_PatchRequest);

        /// <summary>
        /// Same sensor route and parameter order as PatchSensorAsync, with Delete and no body.
        /// </summary>
        public Task RemoveSensorAsync(string sensorSerialNumber, string accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Sensors/{sensorSerialNumber}", cancellationToken);

        /// <summary>
        /// Unscoped sensortypes route; nothing is sent but the token.
        /// </summary>
        public Task<ICollection<SensorTypeDto>> GetSensorTypesAsync(CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<SensorTypeDto>>(Get, $"sensortypes", cancellationToken);

        /// <summary>
        /// Sub-route of the sensor path used by PatchSensorAsync; the response is read as a bool.
        /// </summary>
        public Task<bool> IsManufacturedAsync(string sensorSerialNumber, string accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync<bool>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Sensors/{sensorSerialNumber}/IsManufactured", cancellationToken);

        /// <summary>
        /// serialNumber is the last segment under ShipmentHistory; GetShipmentHistoryObsoleteAsync
        /// reads the unscoped shipmenthistory route for the same serial.
        /// </summary>
        public Task<ShipmentHistoryResponseResultSet> GetShipmentHistoryAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentHistoryResponseResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentHistory/{serialNumber}", cancellationToken);

        /// <summary>
        /// POST to the ShipmentHistory collection; ReplaceShipmentHistoryAsync uses the same route
        /// with Put and a different request type.
        /// </summary>
        public Task<ShipmentHistoryResponse> CreateShipmentHistoryAsync(int accountId, string workspace, ShipmentHistoryCreateRequest accounts_accountId_Workspaces_workspace_ShipmentHistoryPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentHistoryResponse>(Post, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentHistory", cancellationToken, body: accounts_accountId_Workspaces_workspace_ShipmentHistoryPostRequest);

        /// <summary>
        /// Same route as CreateShipmentHistoryAsync; the Put verb and the ShipmentHistoryPutRequest
        /// body are what make it a replace.
        /// </summary>
        public Task<ShipmentHistoryResponse> ReplaceShipmentHistoryAsync(int accountId, string workspace, ShipmentHistoryPutRequest accounts_accountId_Workspaces_workspace_ShipmentHistoryPutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentHistoryResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentHistory", cancellationToken, body: accounts_accountId_Workspaces_workspace_ShipmentHistoryPutRequest);

        /// <summary>
        /// POST with the create request as the body; SearchShipmentDetailsAsync reads the same
        /// collection.
        /// </summary>
        public Task<ShipmentDetailResponse> CreateShipmentDetailAsync(int accountId, string workspace, ShipmentDetailCreateRequest accounts_accountId_Workspaces_workspace_ShipmentDetailPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentDetailResponse>(Post, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentDetail", cancellationToken, body: accounts_accountId_Workspaces_workspace_ShipmentDetailPostRequest);

        /// <summary>
        /// Unscoped health route, with the response read as a string.
        /// </summary>
        public Task<string> GetHealthAsync(CancellationToken cancellationToken = default) =>
            SendAsync<string>(Get, $"health", cancellationToken);

        /// <summary>
        /// Finds a device by serial alone on devices/{serialNumber}, the route family the older
        /// sensors, messages and connections calls extend.
        /// </summary>
        public Task<AdsDeviceDto> DeviceBySerialNumberAsync(string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Get, $"devices/{serialNumber}", cancellationToken);

        /// <summary>
        /// Same ShipmentDetail collection as CreateShipmentDetailAsync, read with Get and
        /// shipmentDate as an extra value rather than a path segment.
        /// </summary>
        public Task<ShipmentDetailResponseResultSet> SearchShipmentDetailsAsync(int accountId, string workspace, string shipmentDate, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentDetailResponseResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentDetail", cancellationToken, new { shipmentDate });

        /// <summary>
        /// deviceSerial is a path segment below ShipmentDetail, so one detail comes back instead of
        /// a result set.
        /// </summary>
        public Task<ShipmentDetailResponse> GetShipmentDetailsAsync(int accountId, string workspace, string deviceSerial, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentDetailResponse>(Get, $"accounts/{accountId}/Workspaces/{workspace}/ShipmentDetail/{deviceSerial}", cancellationToken);

        /// <summary>
        /// POST with no body to the AddWorkspace sub-route; RemoveWorkspaceAsync mirrors it, and
        /// both return the device.
        /// </summary>
        public Task<AdsDeviceDto> AddWorkspaceAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/AddWorkspace", cancellationToken);

        /// <summary>
        /// Mirror of AddWorkspaceAsync, also a POST rather than a Delete, with no body.
        /// </summary>
        public Task<AdsDeviceDto> RemoveWorkspaceAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/RemoveWorkspace", cancellationToken);

        /// <summary>
        /// POST of a diagnostic request as the body; GetDiagnosticsAsync reads the same route.
        /// </summary>
        public Task<DeviceDiagnosticDto> PostDiagnosticsAsync(int accountId, string workspace, string serialNumber, DeviceDiagnosticRequest accounts_accountId_Workspaces_workspace_Devices_serialNumber_DiagnosticsPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceDiagnosticDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Diagnostics", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devices_serialNumber_DiagnosticsPostRequest);

        /// <summary>
        /// Reads the Diagnostics route that PostDiagnosticsAsync writes; nothing is sent but the
        /// token.
        /// </summary>
        public Task<DeviceDiagnosticDto> GetDiagnosticsAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceDiagnosticDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Diagnostics", cancellationToken);

        /// <summary>
        /// Older route with no account or workspace; SensorsAsync is its scoped counterpart and
        /// returns the same type.
        /// </summary>
        public Task<ICollection<SensorRouteDto>> SensorsObosleteAsync(string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<SensorRouteDto>>(Get, $"devices/{serialNumber}/sensors", cancellationToken);

        /// <summary>
        /// Sends the same values as MessagesAsync, but the serial is the only path argument.
        /// </summary>
        public Task<DeviceMessageResultSet> MessagesObosleteAsync(string serialNumber, string startDateTime = null, string endDateTime = null, bool? includeRawMessage = default, string queryString = null, int? pageSize = default, string continuationToken = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceMessageResultSet>(Get, $"devices/{serialNumber}/messages", cancellationToken,
                new { startDateTime, endDateTime, includeRawMessage, queryString, pageSize, continuationToken });

        /// <summary>
        /// Unscoped counterpart of DeviceConnectionsAsync, with the same values and result type.
        /// </summary>
        public Task<DeviceConnectionResponseResultSet> DeviceConnectionsObsoleteAsync(string serialNumber, string startDateTime = null, string endDateTime = null, int? pageSize = default, string continuationToken = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceConnectionResponseResultSet>(Get, $"devices/{serialNumber}/connections", cancellationToken,
                new { startDateTime, endDateTime, pageSize, continuationToken });

        /// <summary>
        /// Unscoped counterpart of GetShipmentHistoryAsync, keyed by serial alone.
        /// </summary>
        public Task<ShipmentHistoryResponseResultSet> GetShipmentHistoryObsoleteAsync(string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<ShipmentHistoryResponseResultSet>(Get, $"shipmenthistory/{serialNumber}", cancellationToken);

        /// <summary>
        /// DELETE on a workspace's whole Devicegroups collection with no group id, unlike
        /// DeleteDeviceGroupAsync, which appends one.
        /// </summary>
        public Task WorkspaceRemoveAllDeviceGroupsAsync(int accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups", cancellationToken);

        /// <summary>
        /// DELETE on a workspace's whole Devices collection, the same route PostDeviceAsync posts
        /// to.
        /// </summary>
        public Task WorkspaceRemoveAllDevicesAsync(int accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Devices", cancellationToken);

        /// <summary>
        /// Reads a device through a group's Devices sub-route, so both the group id and the device
        /// serial are path segments.
        /// </summary>
        public Task<AdsDeviceDto> DeviceInDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, string deviceSerial, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Devices/{deviceSerial}", cancellationToken);

        /// <summary>
        /// POST to the Battery sub-route; batterySerialNumber goes in the anonymous object, not a
        /// body, and may be null.
        /// </summary>
        public Task<AdsDeviceDto> InstallBatteryAsync(int accountId, string workspace, string serialNumber, string batterySerialNumber = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Battery", cancellationToken, new { batterySerialNumber });

        /// <summary>
        /// Get on the Battery route that InstallBatteryAsync posts to.
        /// </summary>
        public Task<BatteryHistoryResponse> DeviceBatteryHistoryAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<BatteryHistoryResponse>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Battery", cancellationToken);

        /// <summary>
        /// Sends a JSON Patch list with Patch to BatteryReplace, a different route from the Battery
        /// one used for install and history.
        /// </summary>
        public Task<AdsDeviceDto> ReplaceDeviceBatteryAsync(int accountId, string workspace, string serialNumber, IEnumerable<Operation> accounts_accountId_Workspaces_workspace_Devices_serialNumber_BatteryReplacePatchRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsDeviceDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/BatteryReplace", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devices_serialNumber_BatteryReplacePatchRequest);

        /// <summary>
        /// Uses Patch but, unlike the other patch calls, sends a DeviceNotesDto body rather than a
        /// list of Operation items; it returns the same type as GetDeviceNotesAsync.
        /// </summary>
        public Task<DeviceNotesDto> AddDeviceNotesAsync(int accountId, string workspace, string serialNumber, DeviceNotesDto accounts_accountId_Workspaces_workspace_Devices_serialNumber_NotesPatchRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceNotesDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Notes", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devices_serialNumber_NotesPatchRequest);

        /// <summary>
        /// Reads the Notes route that AddDeviceNotesAsync patches.
        /// </summary>
        public Task<DeviceNotesDto> GetDeviceNotesAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceNotesDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Notes", cancellationToken);

        /// <summary>
        /// Reads the ExportMessages sub-route, with the response typed as DeviceMessagesFileResult.
        /// </summary>
        public Task<DeviceMessagesFileResult> ExportMessagesAsync(int accountId, string workspace, string serialNumber, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceMessagesFileResult>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/ExportMessages", cancellationToken);

        /// <summary>
        /// Takes deviceGroupId before accountId and workspace, the reverse of the earlier group
        /// calls, so positional callers must match; PUT to the group's Devices sub-route.
        /// </summary>
        public Task<DeviceGroupResponse> AddDevicesToGroupAsync(string deviceGroupId, int accountId, string workspace, DeviceGroupDeviceAddRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_DevicesPutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Devices", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_DevicesPutRequest);

        /// <summary>
        /// Same argument order as AddDevicesToGroupAsync; PUT to the group's Files sub-route with
        /// the file set request as the body.
        /// </summary>
        public Task<DeviceGroupResponse> SetFilesOnDeviceGroupAsync(string deviceGroupId, int accountId, string workspace, DeviceGroupFileSetRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_FilesPutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Files", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_FilesPutRequest);

        /// <summary>
        /// Pages with skip and top as optional values, not with the continuation token used by
        /// DeviceGroupsAsync and MessagesAsync.
        /// </summary>
        public Task<ArenaConfigurationPackageDtoResultSet> GetArenaConfigurationPackagesAsync(int accountId, string workspace, int? skip = default, int? top = default, CancellationToken cancellationToken = default) =>
            SendAsync<ArenaConfigurationPackageDtoResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/ArenaConfigurationPackages", cancellationToken, new { skip, top });

        /// <summary>
        /// configurationGuid is a path segment naming one package, such as one listed by
        /// GetArenaConfigurationPackagesAsync.
        /// </summary>
        public Task<ArenaFileItemDtoResultSet> GetFilesForArenaConfigurationPackageAsync(int accountId, string workspace, string configurationGuid, CancellationToken cancellationToken = default) =>
            SendAsync<ArenaFileItemDtoResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/ArenaConfigurationPackages/{configurationGuid}/Files", cancellationToken);

        /// <summary>
        /// Same deviceGroupId-first order as the other group setters; the package DTO itself is the
        /// body of the PUT to Configuration.
        /// </summary>
        public Task<DeviceGroupResponse> SetConfigurationPackageAsync(string deviceGroupId, int accountId, string workspace, ArenaConfigurationPackageDto accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ConfigurationPutRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceGroupResponse>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Devicegroups/{deviceGroupId}/Configuration", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ConfigurationPutRequest);

        /// <summary>
        /// limit is an optional value in the anonymous object; unlike MessagesAsync, no date range
        /// or continuation token is sent.
        /// </summary>
        public Task<DeviceMessageResultSet> MessagesArchiveAsync(int accountId, string workspace, string serialNumber, int? limit = default, CancellationToken cancellationToken = default) =>
            SendAsync<DeviceMessageResultSet>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/MessagesArchive", cancellationToken, new { limit });

        /// <summary>
        /// POST to a device's singular Sensor sub-route, not the Sensors route SensorsAsync reads;
        /// PostSensorWithoutDeviceAsync sends the same SensorCreateAction to the workspace-level
        /// Sensors route.
        /// </summary>
        public Task<SensorRouteDto> PostSensorAsync(int accountId, string workspace, string serialNumber, SensorCreateAction accounts_accountId_Workspaces_workspace_Devices_serialNumber_SensorPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<SensorRouteDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Devices/{serialNumber}/Sensor", cancellationToken, body: accounts_accountId_Workspaces_workspace_Devices_serialNumber_SensorPostRequest);
    }
}
