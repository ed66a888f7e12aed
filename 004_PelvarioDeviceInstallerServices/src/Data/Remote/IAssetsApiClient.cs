namespace Pelvario.DeviceInstaller.Services.Data.Remote {
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.2.5.0 (NJsonSchema v10.1.7.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IAssetsApiClient
    {
        /// <summary>Splc Info for Asset</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SplcDto> SplcInfoForAssetAsync(int? assetId = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>Splc Info for Splc Code</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SplcDto> SplcInfoForSplcCodeAsync(int? splcCode = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>Splc Info for Closest Latitude/Longitude</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SplcDto> SplcInfoForClosestLatLongAsync(double? latitude = default(double? ), double? longitude = default(double? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <summary>Splc Info for Exact Latitude/Longitude</summary>
        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<SplcDto> SplcInfoForExactLatLongAsync(double? latitude = default(double? ), double? longitude = default(double? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AssetTypeDto>> AssetTypesAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> GetHealthAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Database connection successful</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task TestDbConnectionAsync(string id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GeoJsonPoint> GetAssetLocationAsync(int id, string datetimeUtc = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<GeoJsonMultiPoint> GetAssetLocationsAsync(int id, string startUtc = null, string endUtc = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupDto> CreateAssetGroupAsync(int accountId, string workspace, AssetGroupCreateRequest assetGroupCreateRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupDto> UpdateAssetGroupAsync(int accountId, string workspace, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> jsonPatchDocument = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupDtoPagedListDto> AssetGroupsAsync(int accountId, string workspace, int? pageNumber = default(int? ), int? pageSize = default(int? ), string groupName = null, bool? isActive = default(bool? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupDto> UnassignedAssetGroupAsync(int accountId, string workspace, bool? isActive = default(bool? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupDto> AssetGroupAsync(int accountId, string workspace, int assetGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DeleteAssetGroupAsync(int accountId, string workspace, int assetGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<int>> GetAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupAddUserGroupResponse> PostAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, System.Collections.Generic.IEnumerable<int> accounts_accountId_Workspaces_workspace_Assetgroups_assetGroupId_AllowedusergroupsPostRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetGroupRemoveUserGroupResponse> DeleteAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, System.Collections.Generic.IEnumerable<object> userGroupIds = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetRailcarLocationDtoAssetRailcarPagedListDto> AssetRailcarsAsync(int accountId, string workspace, string query = null, bool? isActive = default(bool? ), int? pageNumber = default(int? ), int? pageSize = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetRailcarDto> GetAssetRailcarAsync(string accountId, string workspace, int? id = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<object> AssetRailcarAsync(int accountId, string workspace, CreateAssetRailcarDto createAssetRailcarDto = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AccountAssetRailcarDto> GetAccountAssetRailcarAsync(string workspace, string accountId, int? id = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AccountAssetRailcarDtoAccountAssetRailcarPagedListDto> AccountAssetRailcarsAsync(int accountId, string workspace, string query = null, bool? isActive = default(bool? ), int? pageNumber = default(int? ), int? pageSize = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AccountAssetRailcarDto> ShadowAssetAsync(string accountId, string workspace, AccountAssetRailcarDto accountAssetRailcarDto = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task SaveGeoMetrixFtpLocationAsync(GeoMetrixFtpDto geoMetrixFtpDto = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task DeleteGeoMetrixFtpLocationAsync(GeoMetrixFtpDto geoMetrixFtpDto = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDtoAssetPagedListDto> GetAssetsAsync(string query = null, bool? isActive = default(bool? ), int? pageNumber = default(int? ), int? pageSize = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDtoAssetPagedListDto> AssetsAsync(int accountId, string workspace, string query = null, bool? isActive = default(bool? ), int? pageNumber = default(int? ), int? pageSize = default(int? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AssetDto>> UnassignedAssetsAsync(int accountId, string workspace, bool? isActive = default(bool? ), System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> GetAssetAsync(int id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> AssetAsync(int accountId, string workspace, int id, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> PatchAssetAsync(int accountId, string workspace, int id, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> jsonPatchDocument = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task UninstallAssetAsync(int accountId, string workspace, int id, string serialNumber = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> CreateAssetAsync(int accountId, string workspace, AssetCreateRequest assetCreateRequest = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> ReplaceDeviceAsync(int accountId, string workspace, int assetId, string newDeviceSerial, string side = null, string location = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<string>> EventTypesAsync(string resourceCategory = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> AddAssetGroupToWorkspaceAsync(int accountId, string workspace, int assetGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> RemoveAssetGroupFromWorkspaceAsync(int accountId, string workspace, int assetGroupId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> AssetInAssetGroupAsync(int accountId, string workspace, int assetGroupId, int assetId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task WorkspaceRemoveAllAssetGroupsAsync(int accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> UpdateAssetGroupWorkspacesAsync(int accountId, int assetGroupId, string workspace, System.Collections.Generic.IEnumerable<object> workspaces = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AssetRailcarTypeDto>> GetAssetRailcarTypeAsync(string accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetRailcarDto> UpdateAssetRailcarAsync(int accountId, string workspace, int assetId, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> jsonPatchDocument = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetRailcarDto> SetAssetRailcarInactiveAsync(int accountId, string workspace, int assetId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> AddWorkspaceAsync(int accountId, string workspace, int assetId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> RemoveWorkspaceAsync(int accountId, string workspace, int assetId, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<AssetDto> UpdateWorkspacesAsync(int accountId, int assetId, string workspace, System.Collections.Generic.IEnumerable<object> workspaces = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Success</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task WorkspaceRemoveAllAssetsAsync(int accountId, string workspace, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }

}

#pragma warning restore  108
