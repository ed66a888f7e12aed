/*
 * Starts the test back-end server for one test and points the app's AuthService at it, with
 * in-memory preferences and secure storage in place of the device stores. StartAsync builds and
 * starts the server first; only after that does the constructor read the bound address, so the
 * order matters. SignIn logs in through AuthService, and Http hands out clients built on that same
 * AuthService's handler.
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Stubs.Server;

namespace Server.Tests
{
    /// <summary>
    /// The server stand-in on a free loopback port, fresh for each test, and the app's AuthService
    /// pointed at it through AuthConfig.Local.
    /// </summary>
    public sealed class BackEnd : IAsyncDisposable
    {
        private readonly WebApplication _server;

        private BackEnd(WebApplication server)
        {
            _server = server;
            Address = server.Urls.First();
            // Property initializers run before this body, so Preferences and SecureStorage already
            // exist when they are passed in.
            Auth = new AuthService(new AuthConfig.Local(Address), null, Preferences, SecureStorage);
        }

        public string Address { get; }
        public MemoryPreferences Preferences { get; } = new MemoryPreferences();
        public MemorySecureStorage SecureStorage { get; } = new MemorySecureStorage();
        public AuthService Auth { get; }

        public static async Task<BackEnd> StartAsync()
        {
            // Port 0 lets the server take a free port, and the Warning log level drops
            // informational logging.
            var server = Stubs.Server.BackEnd.Build(new[] { "--port", "0", "--Logging:LogLevel:Default", "Warning" });
            await server.StartAsync();
            return new BackEnd(server);
        }

        /// <summary>
        /// Signs in as the activation view model does: CODE@COMPANY.industries, password base64 of the code.
        /// </summary>
        public Task<bool> SignIn(string company, string code) =>
            Auth.LogIn(code + "@" + company + ".industries", Convert.ToBase64String(Encoding.UTF8.GetBytes(code)), default);

        /// <summary>
        /// Each call makes a new client around the handler Auth.CreateHandler gives.
        /// </summary>
        public HttpClient Http() => new HttpClient(Auth.CreateHandler());

        public async ValueTask DisposeAsync() => await _server.DisposeAsync();
    }

    public class MemorySecureStorage : ISecureStorage
    {
        public ConcurrentDictionary<string, string> Values { get; } = new ConcurrentDictionary<string, string>();
        /// <summary>
        /// An absent key gives null rather than an exception.
        /// </summary>
        public Task<string> GetAsync(string key) => Task.FromResult(Values.TryGetValue(key, out var value) ? value : null);
        public void Remove(string key) => Values.TryRemove(key, out _);
        public void RemoveAll() => Values.Clear();
        public Task SetAsync(string key, string value) { Values[key] = value; return Task.CompletedTask; }
    }

    public class MemoryPreferences : IPreferences
    {
        public int SelectedAccountId { get; set; }
        public string CompanyCode { get; set; }
        public DateTime? LastAcceptedTerms { get; set; }
        public string Workspace { get; set; } = "all";
        /// <summary>
        /// EULA acceptance is never stored: setting does nothing, and every account reads as not
        /// accepted.
        /// </summary>
        public void SetHasAcceptedAccountEULA(int account, bool value) { }
        public bool GetHasAcceptedAccountEULA(int account) => false;
    }
}
