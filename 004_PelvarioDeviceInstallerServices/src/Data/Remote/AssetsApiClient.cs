/*
 * Maps each call of the assets API onto ApiClientBase.SendAsync: Splc lookups, asset types, asset
 * groups with their user groups and workspaces, assets, railcars, location history and health.
 * Each member only picks the HTTP method, the route, the anonymous object whose non-null
 * properties become the query, and the body. Escaping, JSON encoding, the json-patch content type,
 * status checks and deserialization all happen in the base class. Like AccountsApiClient, it is a
 * single instance over an HttpClient from AuthService.CreateHandler and the settings' API base
 * address.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.JsonPatch.Operations;

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// Client of the assets API. Each member is one call; routes follow the parameter names.
    /// </summary>
    public class AssetsApiClient : ApiClientBase, IAssetsApiClient
    {
        /// <summary>
        /// Both arguments go unchanged to ApiClientBase, which joins every route to BaseUrl with
        /// exactly one slash.
        /// </summary>
        public AssetsApiClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>
        /// A null assetId leaves the query off and sends a bare GET to splc/asset; 7 gives
        /// splc/asset?assetId=7.
        /// </summary>
        public Task<SplcDto> SplcInfoForAssetAsync(int? assetId = default, CancellationToken cancellationToken = default) =>
            SendAsync<SplcDto>(Get, $"splc/asset", cancellationToken, new { assetId });

        /// <summary>
        /// Same shape as SplcInfoForAssetAsync, but keyed by splcCode; a null code sends no query.
        /// </summary>
        public Task<SplcDto> SplcInfoForSplcCodeAsync(int? splcCode = default, CancellationToken cancellationToken = default) =>
            SendAsync<SplcDto>(Get, $"splc/code", cancellationToken, new { splcCode });

        /// <summary>
        /// Coordinates are formatted with the invariant culture, so 45.5 and -93.25 go out as
        /// latitude=45.5 and longitude=-93.25 on any device locale.
        /// </summary>
        public Task<SplcDto> SplcInfoForClosestLatLongAsync(double? latitude = default, double? longitude = default, CancellationToken cancellationToken = default) =>
            SendAsync<SplcDto>(Get, $"splc/closest", cancellationToken, new { latitude, longitude });

        /// <summary>
        /// Sends the same query values as the closest lookup, but to splc/exact; either coordinate
        /// is dropped from the query when null.
        /// </summary>
        public Task<SplcDto> SplcInfoForExactLatLongAsync(double? latitude = default, double? longitude = default, CancellationToken cancellationToken = default) =>
            SendAsync<SplcDto>(Get, $"splc/exact", cancellationToken, new { latitude, longitude });

        /// <summary>
        /// An empty response body gives null, not an empty collection.
        /// </summary>
        public Task<ICollection<AssetTypeDto>> AssetTypesAsync(CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<AssetTypeDto>>(Get, $"assettypes", cancellationToken);

        /// <summary>
        /// Same health check as the accounts client; the body is read as a JSON string.
        /// </summary>
        public Task<string> GetHealthAsync(CancellationToken cancellationToken = default) =>
            SendAsync<string>(Get, $"health", cancellationToken);

        /// <summary>
        /// id is escaped into the route; the untyped call discards any response body.
        /// </summary>
        public Task TestDbConnectionAsync(string id, CancellationToken cancellationToken = default) =>
            SendAsync(Get, $"health/db/{id}", cancellationToken);

        /// <summary>
        /// datetimeUtc is passed through as the caller's string and only escaped, so its format is
        /// left to the caller.
        /// </summary>
        public Task<GeoJsonPoint> GetAssetLocationAsync(int id, string datetimeUtc = null, CancellationToken cancellationToken = default) =>
            SendAsync<GeoJsonPoint>(Get, $"assets/{id}/location", cancellationToken, new { datetimeUtc });

        /// <summary>
        /// Each bound is omitted from the query when null, so passing neither asks for the bare
        /// locations route.
        /// </summary>
        public Task<GeoJsonMultiPoint> GetAssetLocationsAsync(int id, string startUtc = null, string endUtc = null, CancellationToken cancellationToken = default) =>
            SendAsync<GeoJsonMultiPoint>(Get, $"assets/{id}/locations", cancellationToken, new { startUtc, endUtc });

        /// <summary>
        /// The create request goes as plain JSON, and the created group is read from the response.
        /// </summary>
        public Task<AssetGroupDto> CreateAssetGroupAsync(int accountId, string workspace, AssetGroupCreateRequest assetGroupCreateRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups", cancellationToken, body: assetGroupCreateRequest);

        /// <summary>
        /// Unlike AssetGroupAsync, the route carries no group id; the operations go as
        /// application/json-patch+json.
        /// </summary>
        public Task<AssetGroupDto> UpdateAssetGroupAsync(int accountId, string workspace, IEnumerable<Operation> jsonPatchDocument = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups", cancellationToken, body: jsonPatchDocument);

        /// <summary>
        /// Paging and filters are all optional query values; isActive false is sent as
        /// isActive=false, while null omits it.
        /// </summary>
        public Task<AssetGroupDtoPagedListDto> AssetGroupsAsync(int accountId, string workspace, int? pageNumber = default, int? pageSize = default, string groupName = null, bool? isActive = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupDtoPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups", cancellationToken, new { pageNumber, pageSize, groupName, isActive });

        /// <summary>
        /// Reads the workspace's unassigned group; isActive is sent only when set.
        /// </summary>
        public Task<AssetGroupDto> UnassignedAssetGroupAsync(int accountId, string workspace, bool? isActive = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/Unassigned", cancellationToken, new { isActive });

        /// <summary>
        /// assetGroupId is an int, formatted with the invariant culture before escaping.
        /// </summary>
        public Task<AssetGroupDto> AssetGroupAsync(int accountId, string workspace, int assetGroupId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}", cancellationToken);

        /// <summary>
        /// Completes with no result on success; any other status raises ApiException.
        /// </summary>
        public Task DeleteAssetGroupAsync(int accountId, string workspace, int assetGroupId, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}", cancellationToken);

        /// <summary>
        /// Returns the allowed user-group ids as integers parsed from the JSON array, or null for
        /// an empty body.
        /// </summary>
        public Task<ICollection<int>> GetAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<int>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/Allowedusergroups", cancellationToken);

        /// <summary>
        /// The id list is the JSON body; since it is an IEnumerable of int and not of Operation, it
        /// goes as application/json.
        /// </summary>
        public Task<AssetGroupAddUserGroupResponse> PostAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, IEnumerable<int> accounts_accountId_Workspaces_workspace_Assetgroups_assetGroupId_AllowedusergroupsPostRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupAddUserGroupResponse>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/Allowedusergroups", cancellationToken, body: accounts_accountId_Workspaces_workspace_Assetgroups_assetGroupId_AllowedusergroupsPostRequest);

        /// <summary>
        /// A DELETE that carries a JSON body of user-group ids; a null list sends the DELETE
        /// without content.
        /// </summary>
        public Task<AssetGroupRemoveUserGroupResponse> DeleteAllowedUserGroupsAsync(int accountId, string workspace, int assetGroupId, IEnumerable<object> userGroupIds = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetGroupRemoveUserGroupResponse>(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/Allowedusergroups", cancellationToken, body: userGroupIds);

        /// <summary>
        /// query here is a search term sent as one query value, alongside isActive and paging, each
        /// omitted when null.
        /// </summary>
        public Task<AssetRailcarLocationDtoAssetRailcarPagedListDto> AssetRailcarsAsync(int accountId, string workspace, string query = null, bool? isActive = default, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetRailcarLocationDtoAssetRailcarPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcars", cancellationToken, new { query, isActive, pageNumber, pageSize });

        /// <summary>
        /// The railcar id goes in the query as id, not in the path; accountId is a string in this
        /// member.
        /// </summary>
        public Task<AssetRailcarDto> GetAssetRailcarAsync(string accountId, string workspace, int? id = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetRailcarDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcar", cancellationToken, new { id });

        /// <summary>
        /// The result type object makes the task complete with null, so the created railcar is not
        /// returned to the caller.
        /// </summary>
        public Task<object> AssetRailcarAsync(int accountId, string workspace, CreateAssetRailcarDto createAssetRailcarDto = null, CancellationToken cancellationToken = default) =>
            SendAsync<object>(Post, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcar", cancellationToken, body: createAssetRailcarDto);

        /// <summary>
        /// The parameters come in the order workspace, then accountId, but the route still puts
        /// accountId first; id travels in the query.
        /// </summary>
        public Task<AccountAssetRailcarDto> GetAccountAssetRailcarAsync(string workspace, string accountId, int? id = default, CancellationToken cancellationToken = default) =>
            SendAsync<AccountAssetRailcarDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/AccountAssetRailcar", cancellationToken, new { id });

        /// <summary>
        /// Same query values as AssetRailcarsAsync, each left out when null, against the
        /// AccountAssetRailcars route.
        /// </summary>
        public Task<AccountAssetRailcarDtoAccountAssetRailcarPagedListDto> AccountAssetRailcarsAsync(int accountId, string workspace, string query = null, bool? isActive = default, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default) =>
            SendAsync<AccountAssetRailcarDtoAccountAssetRailcarPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/AccountAssetRailcars", cancellationToken, new { query, isActive, pageNumber, pageSize });

        /// <summary>
        /// POSTs the railcar DTO as JSON and reads the same DTO type back.
        /// </summary>
        public Task<AccountAssetRailcarDto> ShadowAssetAsync(string accountId, string workspace, AccountAssetRailcarDto accountAssetRailcarDto = null, CancellationToken cancellationToken = default) =>
            SendAsync<AccountAssetRailcarDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/ShadowAsset", cancellationToken, body: accountAssetRailcarDto);

        /// <summary>
        /// Untyped call with a JSON body; the response body is ignored.
        /// </summary>
        public Task SaveGeoMetrixFtpLocationAsync(GeoMetrixFtpDto geoMetrixFtpDto = null, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"geometrixftp", cancellationToken, body: geoMetrixFtpDto);

        /// <summary>
        /// A DELETE with a JSON body naming the location to remove.
        /// </summary>
        public Task DeleteGeoMetrixFtpLocationAsync(GeoMetrixFtpDto geoMetrixFtpDto = null, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"geometrixftp", cancellationToken, body: geoMetrixFtpDto);

        /// <summary>
        /// Searches across all assets, with no account or workspace in the route.
        /// </summary>
        public Task<AssetDtoAssetPagedListDto> GetAssetsAsync(string query = null, bool? isActive = default, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDtoAssetPagedListDto>(Get, $"assets", cancellationToken, new { query, isActive, pageNumber, pageSize });

        /// <summary>
        /// The account- and workspace-scoped counterpart of GetAssetsAsync, with the same optional
        /// query values.
        /// </summary>
        public Task<AssetDtoAssetPagedListDto> AssetsAsync(int accountId, string workspace, string query = null, bool? isActive = default, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDtoAssetPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assets", cancellationToken, new { query, isActive, pageNumber, pageSize });

        /// <summary>
        /// An empty response body yields null; isActive is sent only when set.
        /// </summary>
        public Task<ICollection<AssetDto>> UnassignedAssetsAsync(int accountId, string workspace, bool? isActive = default, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<AssetDto>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assets/Unassigned", cancellationToken, new { isActive });

        /// <summary>
        /// Fetches one asset by id alone, with no account or workspace in the route.
        /// </summary>
        public Task<AssetDto> GetAssetAsync(int id, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Get, $"assets/{id}", cancellationToken);

        /// <summary>
        /// Fetches the same kind of asset as GetAssetAsync, but scoped to the account and
        /// workspace.
        /// </summary>
        public Task<AssetDto> AssetAsync(int accountId, string workspace, int id, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{id}", cancellationToken);

        /// <summary>
        /// Patches one asset with json-patch operations and returns the updated asset.
        /// </summary>
        public Task<AssetDto> PatchAssetAsync(int accountId, string workspace, int id, IEnumerable<Operation> jsonPatchDocument = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{id}", cancellationToken, body: jsonPatchDocument);

        /// <summary>
        /// serialNumber travels as a query value on a POST with no body; a null serial number sends
        /// just the route.
        /// </summary>
        public Task UninstallAssetAsync(int accountId, string workspace, int id, string serialNumber = null, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{id}/Uninstall", cancellationToken, new { serialNumber });

        /// <summary>
        /// The request goes as JSON, and the created asset is read from the response.
        /// </summary>
        public Task<AssetDto> CreateAssetAsync(int accountId, string workspace, AssetCreateRequest assetCreateRequest = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assets", cancellationToken, body: assetCreateRequest);

        /// <summary>
        /// A PUT with no body: the new device's serial, side and location all go in the query, with
        /// null values left out.
        /// </summary>
        public Task<AssetDto> ReplaceDeviceAsync(int accountId, string workspace, int assetId, string newDeviceSerial, string side = null, string location = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{assetId}/ReplaceDevice", cancellationToken, new { newDeviceSerial, side, location });

        /// <summary>
        /// Same request as AccountsApiClient.GetEventTypesAsync.
        /// </summary>
        public Task<ICollection<string>> EventTypesAsync(string resourceCategory = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<string>>(Get, $"eventtypes", cancellationToken, new { resourceCategory });

        /// <summary>
        /// A POST with neither query nor body; the route alone names the group and the workspace.
        /// </summary>
        public Task<AssetDto> AddAssetGroupToWorkspaceAsync(int accountId, string workspace, int assetGroupId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/AddWorkspace", cancellationToken);

        /// <summary>
        /// The counterpart of AddAssetGroupToWorkspaceAsync, again with no body.
        /// </summary>
        public Task<AssetDto> RemoveAssetGroupFromWorkspaceAsync(int accountId, string workspace, int assetGroupId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/RemoveWorkspace", cancellationToken);

        /// <summary>
        /// Both ids are in the route, the group first and the asset second.
        /// </summary>
        public Task<AssetDto> AssetInAssetGroupAsync(int accountId, string workspace, int assetGroupId, int assetId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/Assets/{assetId}", cancellationToken);

        /// <summary>
        /// A DELETE on the workspace's group collection, with no body; it completes with no result.
        /// </summary>
        public Task WorkspaceRemoveAllAssetGroupsAsync(int accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups", cancellationToken);

        /// <summary>
        /// The workspace list goes as the JSON body, while the route's workspace is escaped like
        /// any other value.
        /// </summary>
        public Task<AssetDto> UpdateAssetGroupWorkspacesAsync(int accountId, int assetGroupId, string workspace, IEnumerable<object> workspaces = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Assetgroups/{assetGroupId}/Workspaces", cancellationToken, body: workspaces);

        /// <summary>
        /// accountId is a string here, escaped into the route.
        /// </summary>
        public Task<ICollection<AssetRailcarTypeDto>> GetAssetRailcarTypeAsync(string accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<AssetRailcarTypeDto>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcarTypes", cancellationToken);

        /// <summary>
        /// Patches a railcar by assetId with json-patch operations and reads the railcar back.
        /// </summary>
        public Task<AssetRailcarDto> UpdateAssetRailcarAsync(int accountId, string workspace, int assetId, IEnumerable<Operation> jsonPatchDocument = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetRailcarDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcar/{assetId}", cancellationToken, body: jsonPatchDocument);

        /// <summary>
        /// A POST with no body; the railcar as it stands afterwards is read from the response.
        /// </summary>
        public Task<AssetRailcarDto> SetAssetRailcarInactiveAsync(int accountId, string workspace, int assetId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetRailcarDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/AssetRailcar/{assetId}/Inactive", cancellationToken);

        /// <summary>
        /// A POST with no body that adds the asset to the workspace named in the route.
        /// </summary>
        public Task<AssetDto> AddWorkspaceAsync(int accountId, string workspace, int assetId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{assetId}/AddWorkspace", cancellationToken);

        /// <summary>
        /// The counterpart of AddWorkspaceAsync.
        /// </summary>
        public Task<AssetDto> RemoveWorkspaceAsync(int accountId, string workspace, int assetId, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{assetId}/RemoveWorkspace", cancellationToken);

        /// <summary>
        /// A PUT that sends the JSON list in the body against the asset's Workspaces route.
        /// </summary>
        public Task<AssetDto> UpdateWorkspacesAsync(int accountId, int assetId, string workspace, IEnumerable<object> workspaces = null, CancellationToken cancellationToken = default) =>
            SendAsync<AssetDto>(Put, $"accounts/{accountId}/Workspaces/{workspace}/Assets/{assetId}/Workspaces", cancellationToken, body: workspaces);

        /// <summary>
        /// A DELETE on the workspace's asset collection, with no body; it completes with no result.
        /// </summary>
        public Task WorkspaceRemoveAllAssetsAsync(int accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{workspace}/Assets", cancellationToken);
    }
}
