using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Nfc.Stub;
using Phone.Stub;

// Program's main thread, screen and Application.Current are process-wide: one phone at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace App.Tests
{
    internal static class ThreadPoolSetUp
    {
        /// <summary>
        /// Every test starts a fresh app, whose NFC job consumer keeps a pool thread blocked for the
        /// rest of the process. Enough threads stand ready that the apps' continuations still run at
        /// once: a cached tag's connect is given up after 500 ms.
        /// </summary>
        [ModuleInitializer]
        internal static void KeepThreadsReady() => ThreadPool.SetMinThreads(64, 64);
    }

    /// <summary>
    /// The account, terms, help and session jobs on the phone stand-in, through the app's own
    /// container and screens, against the back end's stand-in: a fresh server and phone (home
    /// folder) per test.
    /// </summary>
    public sealed class AccountTests : IAsyncLifetime
    {
        private WebApplication _server;
        private string _address;

        public async Task InitializeAsync()
        {
            await StartServer("0", "--accessTokenLifetimeSeconds", "2");

            Program.UseDataFolder(Path.Combine(Path.GetTempPath(), "account-tests-" + Guid.NewGuid().ToString("N")));
            // A first start: what an earlier test stored on the phone is cleared through the app's own preferences.
            var preferences = new Pelvario.DeviceInstaller.UI.Services.Preferences { SelectedAccountId = 0, CompanyCode = null, LastAcceptedTerms = null };
            preferences.SetHasAcceptedAccountEULA(1001, false);
            preferences.SetHasAcceptedAccountEULA(1002, false);
            Xamarin.Essentials.SecureStorage.RemoveAll();
            StartPhone();
        }

        public async Task DisposeAsync()
        {
            Run("network on");
            await _server.DisposeAsync();
        }

        private async Task StartServer(string port, params string[] settings)
        {
            if (_server != null)
                await _server.DisposeAsync();
            _server = Stubs.Server.BackEnd.Build(new[] { "--port", port, "--Logging:LogLevel:Default", "Warning" }.Concat(settings).ToArray());
            await _server.StartAsync();
            _address = _server.Urls.First();
        }

        /// <summary>
        /// Starts the app as the phone does (again after a restart: same home folder, same storage).
        /// </summary>
        private void StartPhone() => Program.Start(SimulatedWorld.Load(), Program.Settings(_address));

        private static void Run(params string[] lines)
        {
            foreach (var line in lines)
                Program.Run(line);
        }

        private static string Screen => Program.MainThread.Invoke(() => Program.Screen.Capture().Text);

        private static void AcceptTermsAndActivate(string code) =>
            Run("tap Continue", "wait Last updated", "tap Accept", "wait Activation code",
                "type 1 railco", "type 2 " + code, "tap Activate", "wait its licence agreement", "tap Accept", "wait [menu] Devices");

        [Fact]
        public void Terms_AreShownOnce_AndDecliningAnAccountsAgreementRemovesTheAccount()
        {
            Run("tap Continue", "wait Last updated", "tap Accept", "wait Activation code");

            StartPhone();
            Run("tap Continue", "wait Activation code", "type 1 RAILCO", "type 2 ACT200", "tap Activate", "wait its licence agreement",
                "tap Decline", "wait Declining removes this account");
            Run("tap Decline", "wait Activation code");
            Assert.DoesNotContain("Last updated", Screen);
        }

        [Fact]
        public void Activation_RefusesAWrongCodeAnExpiredAccountAndNoNetwork_ThenSignsIn()
        {
            Run("tap Continue", "wait Last updated", "tap Accept", "wait Activation code", "type 1 railco");

            Run("type 2 wrong1", "tap Activate", "wait The company code or the activation code is not valid");
            Run("type 2 old300", "tap Activate", "wait This account has expired");
            Run("network off", "type 2 act100", "tap Activate", "wait No internet connection", "wait === alert: Network unavailable", "tap Cancel");
            Run("network on", "tap Activate", "wait its licence agreement", "tap Accept", "wait Rail Co East");
        }

        [Fact]
        public void Accounts_AreAddedPickedAndRemovedAfterAConfirm()
        {
            AcceptTermsAndActivate("ACT100");
            Run("tap Manage accounts", "wait fab_add", "tap fab_add", "wait Activation code",
                "type 1 RAILCO", "type 2 ACT200", "tap Activate", "wait its licence agreement", "tap Accept", "wait Rail Co West");

            Run("tap Manage accounts", "wait [item] 2", "tap remove #2", "wait Remove the account Rail Co West", "tap Remove");
            Run("wait fab_add");
            Assert.DoesNotContain("[item] 2", Screen);
            Run("tap 1", "wait Rail Co East");
        }

        [Fact]
        public async Task AnAccountThatHasExpired_IsMarkedAndOfferedForRemovalWhenSelectedAgain()
        {
            AcceptTermsAndActivate("ACT100");
            Run("tap Manage accounts", "wait fab_add", "tap fab_add", "wait Activation code",
                "type 1 RAILCO", "type 2 ACT200", "tap Activate", "wait its licence agreement", "tap Accept", "wait Rail Co West");

            // The back end now has ACT100 expired: once its two-second token has run out, the phone's
            // session of account 1001 can no longer be refreshed.
            var seed = System.Text.Json.Nodes.JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            seed["installers"].AsArray().First(i => (string)i["activationCode"] == "ACT100")["expiresUtc"] = "2020-01-01T00:00:00Z";
            var expiredSeed = Path.GetTempFileName();
            File.WriteAllText(expiredSeed, seed.ToJsonString());
            await StartServer(new Uri(_address).Port.ToString(), "--seed", expiredSeed);

            Run("sleep 2", "tap Manage accounts", "wait fab_add", "tap Rail Co East", "wait (toast) Your account has expired");
            Run("tap Rail Co East", "wait The account Rail Co East has expired", "tap Remove", "wait fab_add");
            Assert.DoesNotContain("Rail Co East", Screen);
        }

        [Fact]
        public void About_ShowsTheVersionAndSupport_AndOpensTheLegalDocuments()
        {
            string mailedTo = null;
            EventHandler<Xamarin.Essentials.EmailMessage> onMail = (sender, mail) => mailedTo = mail.To.Single();
            Xamarin.Essentials.Email.ComposeRequested += onMail;
            try
            {
                AcceptTermsAndActivate("ACT100");
                // The page's commands work once it has appeared.
                Run("tap Need help?", "wait Version", "sleep 1", "tap support@example.com | Email");
                System.Threading.SpinWait.SpinUntil(() => mailedTo != null, TimeSpan.FromSeconds(20));
                Assert.Equal("support@example.com", mailedTo);

                Run("tap Terms and privacy | Legal", "wait Open source software", "tap Licence agreement", "wait === Licence agreement");
            }
            finally
            {
                Xamarin.Essentials.Email.ComposeRequested -= onMail;
            }
        }

        [Fact]
        public void LosingAndRegainingTheNetwork_ShowToasts()
        {
            AcceptTermsAndActivate("ACT100");
            // The alerts are switched on when the page has appeared.
            Run("tap Manage accounts", "wait fab_add", "sleep 1");

            // The view model takes the new state in after its toast has shown, so the changes are a second apart.
            Run("network off", "wait (toast) No internet connection", "sleep 1");
            Run("network on", "wait (toast) Internet connection restored");
        }

        [Fact]
        public void TheSessionSurvivesARestart_AndARefusedTokenIsRefreshed()
        {
            AcceptTermsAndActivate("ACT100");
            const string key = "AuthService.1001.AccessToken";
            var refused = Xamarin.Essentials.SecureStorage.GetAsync(key).Result + "x";
            Xamarin.Essentials.SecureStorage.SetAsync(key, refused).Wait();

            StartPhone();
            Run("tap Continue", "wait E5AB10001");
            Assert.NotEqual(refused, Xamarin.Essentials.SecureStorage.GetAsync(key).Result);
        }
    }
}
