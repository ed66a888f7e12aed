/*
 * Maps each accounts, installers, workspaces, companies and event-type call of the back end onto
 * ApiClientBase.SendAsync. Each member passes an HTTP method, an interpolated route, optional
 * query values as an anonymous object and an optional body. The base class escapes route values,
 * drops null query values, encodes the body, checks the status and deserializes the answer, so no
 * member here checks status or parses anything itself. Any non-success status surfaces to the
 * caller as ApiException. ServicesModule registers one instance over an HttpClient whose handler
 * comes from AuthService.CreateHandler.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.JsonPatch.Operations;

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// Client of the accounts API. Each member is one call; routes follow the parameter names.
    /// </summary>
    public class AccountsApiClient : ApiClientBase, IAccountsApiClient
    {
        /// <summary>
        /// ServicesModule passes the settings' API base address and an HttpClient over
        /// AuthService.CreateHandler; both go unchanged to ApiClientBase, which joins each route to
        /// BaseUrl with exactly one slash.
        /// </summary>
        public AccountsApiClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>
        /// Sends the same GET as AccountAsync, but the caller must pass a cancellation token
        /// because this overload has no default.
        /// </summary>
        public Task<AdsAccountDto> RetrieveAccount(int accountId, CancellationToken cancellationToken) =>
            SendAsync<AdsAccountDto>(Get, $"accounts/{accountId}", cancellationToken);

        /// <summary>
        /// accountId is formatted with the invariant culture and escaped into the route, so 42
        /// yields accounts/42.
        /// </summary>
        public Task<AdsAccountDto> AccountAsync(int accountId, CancellationToken cancellationToken = default) =>
            SendAsync<AdsAccountDto>(Get, $"accounts/{accountId}", cancellationToken);

        /// <summary>
        /// A null top leaves the query string out entirely and sends a bare installers request; top
        /// 10 gives installers?top=10.
        /// </summary>
        public Task<ICollection<InstallerDto>> InstallersAsync(int? top = default, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<InstallerDto>>(Get, $"installers", cancellationToken, new { top });

        /// <summary>
        /// The body is deserialized as a JSON string; an empty body gives null.
        /// </summary>
        public Task<string> GetHealthAsync(CancellationToken cancellationToken = default) =>
            SendAsync<string>(Get, $"health", cancellationToken);

        /// <summary>
        /// q is escaped as a query value, so a search for "a b" becomes accounts/search?q=a%20b; a
        /// null q sends no query at all.
        /// </summary>
        public Task<ICollection<AdsAccountDto>> SearchAccountsAsync(string q = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<AdsAccountDto>>(Get, $"accounts/search", cancellationToken, new { q });

        /// <summary>
        /// Only the filters that are not null are sent: top 5 and companyCode X with a null
        /// companyName give top=5 and companyCode=X, with no companyName.
        /// </summary>
        public Task<ICollection<InstallerDto>> SearchInstallersAsync(int? top = default, string companyName = null, string companyCode = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<InstallerDto>>(Get, $"installers/search", cancellationToken, new { top, companyName, companyCode });

        /// <summary>
        /// Uses the untyped SendAsync, so any response body is ignored; a null newWorkspace sends
        /// the POST with no content.
        /// </summary>
        public Task CreateWorkspaceAsync(int accountId, NewWorkspace newWorkspace = null, CancellationToken cancellationToken = default) =>
            SendAsync(Post, $"accounts/{accountId}/Workspaces", cancellationToken, body: newWorkspace);

        /// <summary>
        /// Lists the account's workspaces; an empty response body yields null rather than an empty
        /// collection.
        /// </summary>
        public Task<ICollection<WorkspaceDto>> WorkspacesAsync(int accountId, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<WorkspaceDto>>(Get, $"accounts/{accountId}/Workspaces", cancellationToken);

        /// <summary>
        /// id is a string route value and is escaped before insertion, so a slash inside it becomes
        /// %2F instead of adding a path segment.
        /// </summary>
        public Task<WorkspaceDto> WorkspaceAsync(int accountId, string id, CancellationToken cancellationToken = default) =>
            SendAsync<WorkspaceDto>(Get, $"accounts/{accountId}/Workspaces/{id}", cancellationToken);

        /// <summary>
        /// Completes with no result on success; a non-success status still raises ApiException.
        /// </summary>
        public Task DeleteWorkspaceAsync(int accountId, string id, CancellationToken cancellationToken = default) =>
            SendAsync(Delete, $"accounts/{accountId}/Workspaces/{id}", cancellationToken);

        /// <summary>
        /// The created location is read back from the response as NewInstallerLocation.
        /// </summary>
        public Task<NewInstallerLocation> CreateInstallerLocationAsync(NewInstallerLocation newInstallerLocation = null, CancellationToken cancellationToken = default) =>
            SendAsync<NewInstallerLocation>(Post, $"installerlocations", cancellationToken, body: newInstallerLocation);

        public Task<ICollection<InstallerLocationResponse>> InstallerLocationsAsync(CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<InstallerLocationResponse>>(Get, $"installerlocations", cancellationToken);

        /// <summary>
        /// companyCode is escaped into the last path segment.
        /// </summary>
        public Task<InstallerLocationResponse> InstallerLocationAsync(string companyCode, CancellationToken cancellationToken = default) =>
            SendAsync<InstallerLocationResponse>(Get, $"installerlocations/{companyCode}", cancellationToken);

        /// <summary>
        /// PUT with the update as JSON; the response is read as an account, not as a location.
        /// </summary>
        public Task<AdsAccountDto> UpdateInstallerLocationAsync(string companyCode, UpdateInstallerLocation updateInstallerLocation = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsAccountDto>(Put, $"installerlocations/{companyCode}", cancellationToken, body: updateInstallerLocation);

        public Task<AdsAccountDto> CreateAsync(NewAccount newAccount = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsAccountDto>(Post, $"accounts", cancellationToken, body: newAccount);

        /// <summary>
        /// The operations go as application/json-patch+json because the body is an IEnumerable of
        /// Operation; a null list sends no content.
        /// </summary>
        public Task<AdsAccountDto> UpdateAsync(int accountId, IEnumerable<Operation> jsonPatchDocument = null, CancellationToken cancellationToken = default) =>
            SendAsync<AdsAccountDto>(Patch, $"accounts/{accountId}", cancellationToken, body: jsonPatchDocument);

        /// <summary>
        /// Sends the same request as AssetsApiClient.EventTypesAsync, since both clients are built
        /// on the same base address.
        /// </summary>
        public Task<ICollection<string>> GetEventTypesAsync(string resourceCategory = null, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<string>>(Get, $"eventtypes", cancellationToken, new { resourceCategory });

        /// <summary>
        /// isActive is written as lowercase true or false, and each paging value is left out of the
        /// query when null.
        /// </summary>
        public Task<AccountCompanyDtoPagedListDto> GetCompaniesAsync(int accountId, string workspace, bool? isActive = default, int? pageNumber = default, int? pageSize = default, CancellationToken cancellationToken = default) =>
            SendAsync<AccountCompanyDtoPagedListDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Companies", cancellationToken, new { isActive, pageNumber, pageSize });

        /// <summary>
        /// Because the result type is object, the task always completes with null, whatever the
        /// server returns.
        /// </summary>
        public Task<object> CreateCompanyAsync(int accountId, string workspace, CreateCompanyDto createCompanyDto = null, CancellationToken cancellationToken = default) =>
            SendAsync<object>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Companies", cancellationToken, body: createCompanyDto);

        /// <summary>
        /// accountId is a string in this member, escaped into the route like the other values.
        /// </summary>
        public Task<ICollection<CompanyType>> GetCompanyTypesAsync(string accountId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync<ICollection<CompanyType>>(Get, $"accounts/{accountId}/Workspaces/{workspace}/CompanyTypes", cancellationToken);

        /// <summary>
        /// The route puts workspace before companyId, even though the parameters list companyId
        /// first.
        /// </summary>
        public Task<AccountCompanyDto> GetCompanyAsync(int accountId, int companyId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync<AccountCompanyDto>(Get, $"accounts/{accountId}/Workspaces/{workspace}/Companies/{companyId}", cancellationToken);

        /// <summary>
        /// Patch operations go as application/json-patch+json, as in UpdateAsync.
        /// </summary>
        public Task<AccountCompanyDto> UpdateCompanyAsync(int accountId, int companyId, string workspace, IEnumerable<Operation> jsonPatchDocument = null, CancellationToken cancellationToken = default) =>
            SendAsync<AccountCompanyDto>(Patch, $"accounts/{accountId}/Workspaces/{workspace}/Companies/{companyId}", cancellationToken, body: jsonPatchDocument);

        /// <summary>
        /// POST with neither body nor query; the updated company is read from the response.
        /// </summary>
        public Task<AccountCompanyDto> SetCompanyInactiveAsync(int accountId, int companyId, string workspace, CancellationToken cancellationToken = default) =>
            SendAsync<AccountCompanyDto>(Post, $"accounts/{accountId}/Workspaces/{workspace}/Companies/{companyId}/Inactive", cancellationToken);
    }
}
