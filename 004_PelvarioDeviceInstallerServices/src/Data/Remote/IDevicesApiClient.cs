using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Data.Remote {
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.2.5.0 (NJsonSchema v10.1.7.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IDevicesApiClient
    {
        /// <summary>Retrieve device details.</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> RetrieveDevice(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>Retrieve device details.</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceSearchDtoPagedListDto> RetrieveDevices(int accountId, string searchQuery = null, int skip = 0, int take = -1, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        System.Collections.Generic.IList<Core.Models.ISensorIdentifier> GetSensorOptions();

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ValidateShipmentFileAsync(FileType fileType, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task ImportShipmentFileAsync(string fileType, System.Collections.Generic.IEnumerable<string> cdatoolImport_fileType_PostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SAPFileInfoDTOResultSet> GetSAPFilesInfoAsync(string shipmentDate, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DownloadSAPFileAsync(string fileName = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ProcessingLogEntityResultSet> GetDailyLogEntriesAsync(string date, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> PostDeviceGroupAsync(int accountId, string workspace, DeviceGroupCreateRequest accounts_accountId_Workspaces_workspace_DevicegroupsPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponseResultSet> DeviceGroupsAsync(int accountId, string workspace, string name = null, int? pageSize = default(int? ), string continuationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> MoveDevicesAsync(int accountId, string workspace, string deviceGroupId, DeviceMoveRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_MovePutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> UpdateDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, DeviceGroupUpdateRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_PutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> DeviceGroupAsync(int accountId, string workspace, string deviceGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DeleteDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> ReSyncDevicesGroupAsync(int accountId, string workspace, string deviceGroupId, DeviceGroupResyncRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ResyncPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceSearchDtoPagedListDto> DevicesAsync(int? skip = default(int? ), int? top = default(int? ), string orderBy = null, Status? status = default(Status? ), int? accountId = default(int? ), string deviceSerialNumber = null, string filter = null, bool? excludeDevicesInGroups = default(bool? ), string deviceGroupId = null, string modelNumber = null, bool? includeAssetName = default(bool? ), bool? includeInTest = default(bool? ), string workspace = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DeviceSearchDto>> UnattachedAsync(int accountId, string workspace, string serialNumber = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> DeviceAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> UpdateDeviceAsync(int accountId, string workspace, string serialNumber, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> accounts_accountId_Workspaces_workspace_Devices_serialNumber_PatchRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SensorRouteDto>> SensorsAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SensorRouteDto> GetSensorByDeviceAndSerialNumberAsync(int accountId, string workspace, string serialNumber, string sensorSerial, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> PostDeviceAsync(int accountId, string workspace, DeviceCreateRequest accounts_accountId_Workspaces_workspace_DevicesPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceSearchDtoPagedListDto> DevicesByAccountAndWorkspaceAsync(int accountId, string workspace, int? skip = default(int? ), int? top = default(int? ), string orderBy = null, Status2? status = default(Status2? ), string deviceSerialNumber = null, string filter = null, bool? excludeDevicesInGroups = default(bool? ), string deviceGroupId = null, string modelNumber = null, bool? includeAssetName = default(bool? ), bool? includeInTest = default(bool? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task LogDeviceResetAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<NetworkDetailsDto> GenerateNetworkCredentialsAsync(int accountId, string workspace, string serialNumber, int? locationPrefix = default(int? ), int? locationNumber = default(int? ), int? component = default(int? ), int? instance = default(int? ), int? networkId = default(int? ), string joinKey = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<NetworkDetailsDto> GetNetworkCredentialsAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceMessageResultSet> MessagesAsync(int accountId, string workspace, string serialNumber, string startDateTime = null, string endDateTime = null, bool? includeRawMessage = default(bool? ), string queryString = null, int? pageSize = default(int? ), string continuationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceConnectionResponseResultSet> DeviceConnectionsAsync(int accountId, string workspace, string serialNumber, string startDateTime = null, string endDateTime = null, int? pageSize = default(int? ), string continuationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<DeviceInstallationDto>> DeviceInstallationsAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<string>> GetEventTypesAsync(string resourceCategory = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SensorRouteDto> GetSensorBySerialNumberAsync(int accountId, string workspace, string sensorSerial, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SensorRouteDto> PostSensorWithoutDeviceAsync(string accountId, string workspace, SensorCreateAction accounts_accountId_Workspaces_workspace_SensorsPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task PatchSensorAsync(string sensorSerialNumber, string accountId, string workspace, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> accounts_accountId_Workspaces_workspace_Sensors_sensorSerialNumber_PatchRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task RemoveSensorAsync(string sensorSerialNumber, string accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SensorTypeDto>> GetSensorTypesAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<bool> IsManufacturedAsync(string sensorSerialNumber, string accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentHistoryResponseResultSet> GetShipmentHistoryAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentHistoryResponse> CreateShipmentHistoryAsync(int accountId, string workspace, ShipmentHistoryCreateRequest accounts_accountId_Workspaces_workspace_ShipmentHistoryPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentHistoryResponse> ReplaceShipmentHistoryAsync(int accountId, string workspace, ShipmentHistoryPutRequest accounts_accountId_Workspaces_workspace_ShipmentHistoryPutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentDetailResponse> CreateShipmentDetailAsync(int accountId, string workspace, ShipmentDetailCreateRequest accounts_accountId_Workspaces_workspace_ShipmentDetailPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> DeviceBySerialNumberAsync(string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentDetailResponseResultSet> SearchShipmentDetailsAsync(int accountId, string workspace, string shipmentDate, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentDetailResponse> GetShipmentDetailsAsync(int accountId, string workspace, string deviceSerial, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> AddWorkspaceAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> RemoveWorkspaceAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceDiagnosticDto> PostDiagnosticsAsync(int accountId, string workspace, string serialNumber, DeviceDiagnosticRequest accounts_accountId_Workspaces_workspace_Devices_serialNumber_DiagnosticsPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceDiagnosticDto> GetDiagnosticsAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<SensorRouteDto>> SensorsObosleteAsync(string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceMessageResultSet> MessagesObosleteAsync(string serialNumber, string startDateTime = null, string endDateTime = null, bool? includeRawMessage = default(bool? ), string queryString = null, int? pageSize = default(int? ), string continuationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceConnectionResponseResultSet> DeviceConnectionsObsoleteAsync(string serialNumber, string startDateTime = null, string endDateTime = null, int? pageSize = default(int? ), string continuationToken = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ShipmentHistoryResponseResultSet> GetShipmentHistoryObsoleteAsync(string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task WorkspaceRemoveAllDeviceGroupsAsync(int accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task WorkspaceRemoveAllDevicesAsync(int accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> DeviceInDeviceGroupAsync(int accountId, string workspace, string deviceGroupId, string deviceSerial, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> InstallBatteryAsync(int accountId, string workspace, string serialNumber, string batterySerialNumber = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<BatteryHistoryResponse> DeviceBatteryHistoryAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AdsDeviceDto> ReplaceDeviceBatteryAsync(int accountId, string workspace, string serialNumber, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> accounts_accountId_Workspaces_workspace_Devices_serialNumber_BatteryReplacePatchRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceNotesDto> AddDeviceNotesAsync(int accountId, string workspace, string serialNumber, DeviceNotesDto accounts_accountId_Workspaces_workspace_Devices_serialNumber_NotesPatchRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceNotesDto> GetDeviceNotesAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceMessagesFileResult> ExportMessagesAsync(int accountId, string workspace, string serialNumber, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> AddDevicesToGroupAsync(string deviceGroupId, int accountId, string workspace, DeviceGroupDeviceAddRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_DevicesPutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> SetFilesOnDeviceGroupAsync(string deviceGroupId, int accountId, string workspace, DeviceGroupFileSetRequest accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_FilesPutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ArenaConfigurationPackageDtoResultSet> GetArenaConfigurationPackagesAsync(int accountId, string workspace, int? skip = default(int? ), int? top = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<ArenaFileItemDtoResultSet> GetFilesForArenaConfigurationPackageAsync(int accountId, string workspace, string configurationGuid, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceGroupResponse> SetConfigurationPackageAsync(string deviceGroupId, int accountId, string workspace, ArenaConfigurationPackageDto accounts_accountId_Workspaces_workspace_Devicegroups_deviceGroupId_ConfigurationPutRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<DeviceMessageResultSet> MessagesArchiveAsync(int accountId, string workspace, string serialNumber, int? limit = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SensorRouteDto> PostSensorAsync(int accountId, string workspace, string serialNumber, SensorCreateAction accounts_accountId_Workspaces_workspace_Devices_serialNumber_SensorPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }

}

#pragma warning restore  108
