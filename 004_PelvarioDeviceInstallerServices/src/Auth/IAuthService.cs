/*
 * Contracts for authentication. IAuthService exposes the signed-in state, account setup, sign-in,
 * removal, background token refresh and the HTTP handler factory, and IAccountInfo is the account
 * view it hands out.
 */
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    public interface IAccountInfo
    {
        int AccountId { get; }
        void Populate(IDictionary<string, string> properties);
    }

    public interface IAuthService
    {
        bool IsLoggedIn { get; }
        IAccountInfo Account { get; }
        Task<bool> Init(int accountId);
        Task<bool> LogIn(string username, string password, CancellationToken cancellationToken = default);
        Task RemoveAccount(int accountId);
        void BackgroundRefreshAllAccountTokens();
        DelegatingHandler CreateHandler();
    }
}
