namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
	using System = global::System;

	[System.CodeDom.Compiler.GeneratedCode("NSwag", "13.2.5.0 (NJsonSchema v10.1.7.0 (Newtonsoft.Json v11.0.0.0))")]
	public interface IAccountsApiClient
	{
		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AdsAccountDto> RetrieveAccount(int accountId, System.Threading.CancellationToken cancellationToken);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AdsAccountDto> AccountAsync(int accountId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<InstallerDto>> InstallersAsync(int? top = default, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<string> GetHealthAsync(System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<AdsAccountDto>> SearchAccountsAsync(string q = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<InstallerDto>> SearchInstallersAsync(int? top = default, string companyName = null, string companyCode = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task CreateWorkspaceAsync(int accountId, NewWorkspace newWorkspace = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<WorkspaceDto>> WorkspacesAsync(int accountId, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<WorkspaceDto> WorkspaceAsync(int accountId, string id, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task DeleteWorkspaceAsync(int accountId, string id, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<NewInstallerLocation> CreateInstallerLocationAsync(NewInstallerLocation newInstallerLocation = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<InstallerLocationResponse>> InstallerLocationsAsync(System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<InstallerLocationResponse> InstallerLocationAsync(string companyCode, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AdsAccountDto> UpdateInstallerLocationAsync(string companyCode, UpdateInstallerLocation updateInstallerLocation = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AdsAccountDto> CreateAsync(NewAccount newAccount = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AdsAccountDto> UpdateAsync(int accountId, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> jsonPatchDocument = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<string>> GetEventTypesAsync(string resourceCategory = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AccountCompanyDtoPagedListDto> GetCompaniesAsync(int accountId, string workspace, bool? isActive = default, int? pageNumber = default, int? pageSize = default, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<object> CreateCompanyAsync(int accountId, string workspace, CreateCompanyDto createCompanyDto = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<System.Collections.Generic.ICollection<CompanyType>> GetCompanyTypesAsync(string accountId, string workspace, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AccountCompanyDto> GetCompanyAsync(int accountId, int companyId, string workspace, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AccountCompanyDto> UpdateCompanyAsync(int accountId, int companyId, string workspace, System.Collections.Generic.IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> jsonPatchDocument = null, System.Threading.CancellationToken cancellationToken = default);

		/// <returns>OK</returns>
		/// <exception cref="ApiException">A server side error occurred.</exception>
		System.Threading.Tasks.Task<AccountCompanyDto> SetCompanyInactiveAsync(int accountId, int companyId, string workspace, System.Threading.CancellationToken cancellationToken = default);
	}
}
