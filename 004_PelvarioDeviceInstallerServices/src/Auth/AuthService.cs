/*
 * Keeps the signed-in account's tokens in memory and in secure storage, and gets new ones from a
 * token endpoint: the password grant for sign-in, the refresh_token grant afterwards. Init
 * restores an account from storage and refreshes it when its token is invalid or expired. LogIn
 * and TryRefreshAccessToken both pass the endpoint's reply to ProcessTokenResponse, which updates
 * Account and writes the tokens back. Concurrent refreshes share one request through a static lock
 * and a TaskCompletionSource, and CreateHandler builds the HTTP pipeline that reads Account's
 * token and calls TryRefreshAccessToken on 401 responses.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services.Auth.Models;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Newtonsoft.Json;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    public class AuthService : IAuthService
    {
        /// <summary>
        /// Static, so it is shared by every AuthService instance, while _requestTokenTcs is per
        /// instance.
        /// </summary>
        private static readonly object _locker = new object();

        /// <summary>
        /// Holds the refresh in flight; a null or completed task means the next
        /// TryRefreshAccessToken call starts a new request.
        /// </summary>
        private TaskCompletionSource<bool> _requestTokenTcs;
        private readonly AuthConfig _config;
        private readonly ISecureStorage _secureStorage;
        private readonly IAccountsDao _accountsDao;
        private readonly IPreferences _preferences;

        public bool IsLoggedIn { get; private set; }

        IAccountInfo IAuthService.Account => Account;
        public AccountInfo Account { get; private set; }

        public AuthService(AuthConfig config, IAccountsDao accountsDao, IPreferences preferences, ISecureStorage secureStorage)
        {
            _config = config;
            _secureStorage = secureStorage;
            _accountsDao = accountsDao;
            _preferences = preferences;
        }

        /// <summary>
        /// Pipeline order is token handler, then logging handler, then HttpClientHandler, so the
        /// retried request after a refresh is logged as well.
        /// </summary>
        public DelegatingHandler CreateHandler() => new AccessTokenRefreshingHandler(this, new VerboseMessageHandler());

        public async Task<bool> Init(int accountId)
        {
            // With accountId 7 the keys read here are AuthService.7.AccessToken and
            // AuthService.7.RefreshToken.
            var accessToken = await _secureStorage.GetAsync(GetAccessTokenKey(accountId));
            var refreshToken = await _secureStorage.GetAsync(GetRefreshTokenKey(accountId));
            var account = new AccountInfo(accessToken, refreshToken);
            if (string.IsNullOrWhiteSpace(account.AccessToken) || string.IsNullOrWhiteSpace(account.RefreshToken))
            {
                Log.Warning("Unable to initialize account - missing access or refresh token");
                // If either token is missing or blank, both stored values for this account are
                // overwritten with null and Account is left unchanged.
                await PersistTokens(accountId, null, null);
                IsLoggedIn = false;
                return IsLoggedIn;
            }

            // A false result from InitializeClaims is treated as an invalid access token. Account
            // is set before refreshing because TryRefreshAccessToken needs its refresh token and
            // returns false while Account is null.
            if (!account.InitializeClaims())
            {
                Log.Information("Initializing account for {CompanyCode} / {ActivationCode} - trying to refresh invalid access token",
                    account.CompanyCode, account.ActivationCode);
                Account = account;
                IsLoggedIn = await TryRefreshAccessToken(default);
            }
            else if (DateTime.UtcNow >= account.Expiration)
            {
                Log.Information("Initializing account for {CompanyCode} / {ActivationCode} - trying to refresh expired access token",
                    account.CompanyCode, account.ActivationCode);
                Account = account;
                IsLoggedIn = await TryRefreshAccessToken(default);
            }
            else
            {
                Log.Information("Initializing account for {CompanyCode} / {ActivationCode}",
                    account.CompanyCode, account.ActivationCode);
                Account = account;
                IsLoggedIn = true;
            }

            // The company code preference is updated only when a branch ended logged in.
            if (IsLoggedIn)
            {
                _preferences.CompanyCode = account.CompanyCode;
            }

            return IsLoggedIn;
        }

        public async Task<bool> LogIn(string username, string password, CancellationToken cancellationToken)
        {
            try
            {
                using (var client = new HttpClient())
                {
                    using (var request = new HttpRequestMessage(HttpMethod.Post, _config.Authority)
                    {
                        Content = new FormUrlEncodedContent(new Dictionary<string, string>
                        {
                            { "client_id", _config.ClientId },
                            { "tenant", _config.Tenant },
                            { "grant_type", "password" },
                            { "scope", _config.Scope },
                            { "username", username },
                            { "password", password }
                        })
                    })
                    {
                        var response = await client.SendAsync(request);
                        var body = await response.Content.ReadAsStringAsync();
                        if (!response.IsSuccessStatusCode)
                        {
                            // The non-success body is parsed as an error and thrown as
                            // B2CException, which is logged and rethrown below. Any other failure,
                            // including an error body that fails to parse, is logged and returns
                            // false.
                            throw new B2CException(JsonConvert.DeserializeObject<B2CException.Body>(body));
                        }

                        var token = JsonConvert.DeserializeObject<TokenResponse>(body);
                        // Account id 0 names no particular account: ProcessTokenResponse gives the
                        // new tokens to the current Account if there is one, otherwise it builds a
                        // new one from the token.
                        return IsLoggedIn = await ProcessTokenResponse(0, token);  
                    }
                }       
            }
            catch (B2CException e)
            {
                Log.Error(e, "Unable to log in with code {ErrorCode}", e.ErrorCode);
                throw;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to log in");
                return false;
            }
        }

        /// <summary>
        /// Stores null under both token keys; the in-memory Account is not touched.
        /// </summary>
        public Task RemoveAccount(int accountId) => PersistTokens(accountId, null, null);

        public void BackgroundRefreshAllAccountTokens()
        {
            // The task is not awaited, so the method returns at once and any error inside is only
            // logged.
            Task.Run(async () =>
            {
                try
                {
                    List<Account> accounts = _accountsDao.LoadAccounts().ToList();
                    // The selected account is excluded; with SelectedAccountId 0 no account is
                    // removed.
                    if (_preferences.SelectedAccountId != 0)
                    {
                        accounts.RemoveAll(acc => acc.Id == _preferences.SelectedAccountId);
                    }
                    foreach (var account in accounts)
                    {
                        // Each account has its own try block, so one failed refresh is logged and
                        // the loop moves on to the next.
                        try
                        {
                            var accessToken = await _secureStorage.GetAsync(GetAccessTokenKey(account.Id));
                            var refreshToken = await _secureStorage.GetAsync(GetRefreshTokenKey(account.Id));
                            // Accounts with no stored refresh token are skipped; the new pair goes
                            // straight to storage without changing Account.
                            if (!string.IsNullOrWhiteSpace(refreshToken))
                            {
                                TokenResponse token = await RequestTokenFromAuthority(refreshToken, CancellationToken.None);
                                await PersistTokens(account.Id, token.AccessToken, token.RefreshToken);
                                Log.Information($"Refreshed token for account Id: {account.Id}");
                            }
                        }
                        catch(Exception ex)
                        {
                            Log.Error(ex, $"There was an error refreshing account {account.Id} in the background");
                        }
                    }
                }
                catch (Exception e)
                {
                    Log.Error(e, "There was an error refreshing background refreshing all accounts");
                }
            }).ConfigureAwait(false); ;
        }

        /// <summary>
        /// Posts a refresh_token grant to the authority and returns the parsed token pair; a
        /// non-success status becomes a B2CException built from the error body.
        /// </summary>
        private async Task<TokenResponse> RequestTokenFromAuthority(string refreshToken, CancellationToken cancellationToken)
        {
            using (var client = new HttpClient())
            {
                using (var request = new HttpRequestMessage(HttpMethod.Post, _config.Authority)
                {
                    Content = new FormUrlEncodedContent(new Dictionary<string, string>
                    {
                        { "client_id", _config.ClientId },
                        { "tenant", _config.Tenant },
                        { "grant_type", "refresh_token" },
                        { "refresh_token", refreshToken },
                        { "scope", _config.Scope }
                    })
                })
                {
                    var response = await client.SendAsync(request, cancellationToken);
                    var body = await response.Content.ReadAsStringAsync();
                    if (!response.IsSuccessStatusCode)
                    {
                        throw new B2CException(JsonConvert.DeserializeObject<B2CException.Body>(body));
                    }
                    return JsonConvert.DeserializeObject<TokenResponse>(body);
                }
            }
        }

        /// <summary>
        /// The first caller creates a TaskCompletionSource under the lock and makes the request,
        /// and callers arriving before it completes await the same task and get the same bool. For
        /// example, if two requests get 401 together, the first refreshes while the second logs and
        /// waits, and then both resend with the new token or both fail.
        /// </summary>
        public async Task<bool> TryRefreshAccessToken(CancellationToken cancellationToken)
        {
            var requestToken = false;
            lock (_locker)
            {
                if (_requestTokenTcs == null || _requestTokenTcs.Task.IsCompleted)
                {
                    requestToken = true;
                    _requestTokenTcs = new TaskCompletionSource<bool>();
                }
            }
            if (!requestToken)
            {
                Log.Information("Already fetching access token, awaiting other call");
                // Waiting callers take the first caller's result; their own cancellation token is
                // not used while waiting.
                return await _requestTokenTcs.Task;
            }

            bool success;
            try
            {
                Log.Information("Refreshing access token of current account");
                if (Account == null)
                {
                    Log.Warning("Unable to refresh access token before initializing account");
                    success = false;
                }
                else
                {
                    TokenResponse token = await RequestTokenFromAuthority(Account.RefreshToken, cancellationToken);
                    {
                        success = await ProcessTokenResponse(Account.AccountId, token);
                    }
                }
            }
            catch (Exception e)
            {
                // Every exception, including cancellation and B2CException, ends as false, so the
                // shared task is still completed and waiters are released.
                Log.Error(e, "Unable to refresh access token");
                success = false;
            }

            lock(_locker)
            {
                // Once this runs the task is completed, so the next call starts a fresh request.
                _requestTokenTcs.SetResult(success);
            }

            return success;
        }

        /// <summary>
        /// With no current Account, or a nonzero accountId that differs from Account.AccountId, a
        /// new AccountInfo is built from the tokens and must initialize its claims. Otherwise the
        /// current Account takes the new tokens through SetTokens. On success the account becomes
        /// Account and its tokens are persisted under its own AccountId.
        /// </summary>
        private async Task<bool> ProcessTokenResponse(int accountId, TokenResponse tokenResponse)
        {
            AccountInfo account = Account;
            if (account == null || (accountId != 0 && accountId != account.AccountId))
            {
                if (account != null)
                {
                    Log.Information("Switching accounts");
                }
                account = new AccountInfo(tokenResponse.AccessToken, tokenResponse.RefreshToken);
                if (!account.InitializeClaims())
                {
                    Log.Error("Unable to initialize claims");
                    return false;
                }
            }  
            else if (!account.SetTokens(tokenResponse.AccessToken, tokenResponse.RefreshToken))
            {
                Log.Warning("Unable to set tokens");
                return false;
            }
            Account = account;
            await PersistTokens(Account);
            return true;
        }

        /// <summary>
        /// Each account has its own pair of keys, so accounts never overwrite each other's tokens.
        /// </summary>
        internal static string GetAccessTokenKey(int accountId) => nameof(AuthService) + "." + accountId + ".AccessToken";
        internal static string GetRefreshTokenKey(int accountId) => nameof(AuthService) + "." + accountId + ".RefreshToken";

        internal Task PersistTokens(AccountInfo accessInfo) => PersistTokens(accessInfo.AccountId, accessInfo.AccessToken, accessInfo.RefreshToken);

        internal async Task PersistTokens(int accountId, string accessToken, string refreshToken)
        {
            // Both keys are written concurrently; callers pass null for both to wipe an account's
            // tokens.
            await Task.WhenAll(
                _secureStorage.SetAsync(GetAccessTokenKey(accountId), accessToken),
                _secureStorage.SetAsync(GetRefreshTokenKey(accountId), refreshToken));
        }
    }
}
