/*
 * Drives the device jobs through Program.Run commands and checks both the captured screen text and
 * the requests the back end received. Each test builds its own folder, seed, server and signed-in
 * phone in InitializeAsync; a middleware records every request as "METHOD path body" under a lock.
 * Until polls the screen, and Open, Search and TypeAssetId use it so that a command is sent only
 * once the app is ready for it. One test restarts the server on the same port with a changed seed.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Nfc.Stub;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views.Camera;
using Pelvario.DeviceInstaller.UI.Values.Enums;
using Phone.Stub;
using Xamarin.Forms;

namespace App.Tests
{
    /// <summary>
    /// The device jobs on the phone stand-in, through the app's own container and screens,
    /// against the back end's stand-in: a fresh server (seed plus 55 devices, so the list has a
    /// second page) and phone per test, signed in to account 1001.
    /// </summary>
    public sealed class DeviceTests : IAsyncLifetime
    {
        /// <summary>
        /// xUnit creates a new instance for each test, so every test gets its own home folder,
        /// which also holds the seed copy and the .split flag file.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "device-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled on the server's request threads and read on the test thread, so every access
        /// takes the lock.
        /// </summary>
        private readonly List<string> _requests = new List<string>();
        private WebApplication _server;
        private string _address;

        public async Task InitializeAsync()
        {
            Program.UseDataFolder(_home);
            // Written before the phone starts; the diagnostics test changes it and restarts the
            // phone for the new value to show.
            SetDiagnosticsFlag("on");
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "seed.json")));
            // i from 0 to 54 gives deviceIds 100 to 154 and serials E5ZZ00000 to E5ZZ00054 ({i:D5}
            // pads to five digits, so 7 becomes E5ZZ00007); enough for the list to fill a page of
            // 50 and need a second.
            for (var i = 0; i < 55; i++)
                seed["devices"].AsArray().Add(new JsonObject { ["deviceId"] = 100 + i, ["serialNumber"] = $"E5ZZ{i:D5}", ["modelNumber"] = "E5", ["accountId"] = 1001, ["workspaces"] = new JsonArray("east") });
            await StartServer(seed, 0);
            StartPhone();
            // The phone's stored settings outlive a test in this process: terms and the account's
            // agreement may be accepted already.
            Run("tap Continue");
            // Either screen may come; which one appeared decides whether Accept is tapped.
            Until(s => s.Contains("Last updated") || s.Contains("Activation code"), "terms or activation");
            if (Screen.Contains("Last updated"))
                Run("tap Accept", "wait Activation code");
            // The first entry takes the company code, the second the activation code.
            Run("type 1 RAILCO", "type 2 ACT100", "tap Activate");
            // E5AB10001 on screen means the device list of account 1001 is showing.
            Until(s => s.Contains("its licence agreement") || s.Contains("E5AB10001"), "agreement or devices");
            if (Screen.Contains("its licence agreement"))
                Run("tap Accept", "wait E5AB10001");
        }

        public async Task DisposeAsync() => await _server.DisposeAsync();

        /// <summary>
        /// The seed always goes to the same path, so the revoked-session test can read it back,
        /// change it and start again.
        /// </summary>
        private async Task StartServer(JsonNode seed, int port)
        {
            var path = Path.Combine(_home, "seed.json");
            File.WriteAllText(path, seed.ToJsonString());
            _server = Stubs.Server.BackEnd.Build(new[] { "--port", port.ToString(), "--seed", path, "--Logging:LogLevel:Default", "Warning" });
            // Added before StartAsync, so it runs ahead of the back end's own handling of each
            // request.
            _server.Use(async (HttpContext ctx, Func<Task> next) =>
            {
                // Buffering makes the body readable more than once.
                ctx.Request.EnableBuffering();
                var body = await new StreamReader(ctx.Request.Body).ReadToEndAsync();
                // Rewound so the back end reads the body from its start; without it the handler
                // would find the stream already at its end.
                ctx.Request.Body.Position = 0;
                lock (_requests)
                    _requests.Add($"{ctx.Request.Method} {ctx.Request.Path} {body}");
                await next();
            });
            await _server.StartAsync();
            _address = _server.Urls.First();
        }

        private void StartPhone() => Program.Start(SimulatedWorld.Load(), Program.Settings(_address));

        /// <summary>
        /// The file holds one line, "show_diagnostics on" or "show_diagnostics off".
        /// </summary>
        private void SetDiagnosticsFlag(string treatment) => File.WriteAllText(Path.Combine(_home, ".split"), "show_diagnostics " + treatment);

        private static void Run(params string[] lines)
        {
            foreach (var line in lines)
                Program.Run(line);
        }

        private static string Screen => Program.MainThread.Invoke(() => Program.Screen.Capture().Text);

        /// <summary>
        /// Returns a copy taken under the lock, so a test can enumerate it while new requests keep
        /// arriving.
        /// </summary>
        private List<string> Requests
        {
            get
            {
                lock (_requests)
                    return _requests.ToList();
            }
        }

        private static void Until(Func<string, bool> condition, string what)
        {
            // Polls every 200 ms for up to 30 seconds; on timeout the failure message holds what
            // was awaited and the screen at that moment.
            var until = DateTime.UtcNow.AddSeconds(30);
            // Each check takes a fresh capture of the screen.
            while (!condition(Screen))
            {
                Assert.True(DateTime.UtcNow < until, what + "\n" + Screen);
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Opens the device from the list and waits until its page has loaded it (taps are ignored
        /// while it loads).
        /// </summary>
        private static void Open(string serial)
        {
            // The page title alone is not enough, since the page shows before its view model has
            // loaded.
            Run("tap " + serial, "wait === " + serial);
            // Any view in the capture whose binding context is a DeviceDetailViewModel with IsBusy
            // false counts; the capture is read on the main thread.
            Until(_ => Program.MainThread.Invoke(() => Program.Screen.Capture().Views.Select(v => v.BindingContext)
                .OfType<DeviceDetailViewModel>().Any(viewModel => !viewModel.IsBusy)), "device " + serial + " loaded");
        }

        /// <summary>
        /// First throws if no view of type T is on screen.
        /// </summary>
        private static T OnScreen<T>() => Program.MainThread.Invoke(() => Program.Screen.Capture().Views.OfType<T>().First());

        /// <summary>
        /// Opens the device from the list and types the asset ID; the entry's return key saves it.
        /// </summary>
        private static void TypeAssetId(string serial, string assetId)
        {
            Open(serial);
            // The asset ID goes into the page's first entry, and "enter 1" presses its return key.
            Run("tap Rail car ID", "wait === Rail car ID", "type 1 " + assetId, "enter 1");
        }

        /// <summary>
        /// Searches the list for one device.
        /// </summary>
        private static void Search(string serial)
        {
            Run("type 1 " + serial, "enter 1");
            // Exactly one result: item 1 shown, item 2 absent, and the serial after a "| "
            // separator.
            Until(s => s.Contains("[item] 1: ") && s.Contains("| " + serial) && !s.Contains("[item] 2:"), "the device " + serial);
        }

        [Fact]
        public void DeviceList_PagesOnScroll_Searches_AndFindsAScannedSerial()
        {
            // Items are numbered from 1, so item 50 present and item 51 absent means exactly one
            // page has loaded.
            Until(s => s.Contains("[item] 50:") && !s.Contains("[item] 51:"), "first page of 50");
            // A page asked for while one loads is not loaded: scroll again once the list is idle.
            Until(_ => Program.MainThread.Invoke(() => Program.Screen.Capture().Views.Select(v => v.BindingContext)
                .OfType<DeviceListViewModel>().Any(viewModel => !viewModel.IsBusy)), "the list loaded");
            // Item 61 can only appear once a second page has been added after the first 50.
            Run("tap more", "wait [item] 61:");

            Run("type 1 E5AB", "enter 1");
            // Three items and no fourth: the search matches only the devices whose serial holds
            // E5AB, not the E5ZZ ones.
            Until(s => s.Contains("[item] 3: ") && !s.Contains("[item] 4:"), "three E5AB devices");

            // Two codes in one scan: the first is not a serial, so the second, a valid one, is put
            // in the search entry.
            Run("tap searchbarcode", "wait close_circle", "barcode NOT-A-SERIAL E4AB20001", "wait [entry 1] E4AB20001");
            Until(s => s.Contains("[item] 1: No rail car ID set | E4AB20001") && !s.Contains("[item] 2:"), "the scanned device");
            Run("tap 1", "wait === E4AB20001");
        }

        [Fact]
        public async Task ARevokedSession_SendsTheUserBackToTheAccounts_WithTheExpiredToast()
        {
            // The same server address with another signing key: the stored tokens no longer pass
            // and the refresh is refused.
            var port = new Uri(_address).Port;
            // Disposed first so its port is free again for the new server.
            await _server.DisposeAsync();
            var seed = JsonNode.Parse(File.ReadAllText(Path.Combine(_home, "seed.json")));
            seed["tokenSecret"] = "another key";
            // Same port, so the address the phone stored still reaches the server.
            await StartServer(seed, port);

            // Searching again makes a call with the stored token, which ends on the accounts page
            // (fab_add) with the expired message.
            Run("enter 1", "wait Your account has expired", "wait fab_add");
        }

        [Fact]
        public void DeviceDetail_ShowsInfoSensorsAndActivation_AndOpensItsPages()
        {
            Open("E5AB10001");
            Assert.Contains("ABCX 123456 | Rail car ID", Screen);
            Assert.Contains("E5\nModel", Screen);
            Assert.Contains("Activated | Activation", Screen);
            Assert.Contains("W401AB000001 | Hatch sensor | Closed", Screen);
            Assert.Contains("W414AB000002 | Temperature sensor | 4.5 °C", Screen);
            // Each sub-page is opened and left with back, ending on the device page again.
            Run("tap Advanced options", "wait Reset device", "back", "tap Rail car ID", "wait === Rail car ID", "back", "wait === E5AB10001");

            // E5AB10002 shows the other activation state.
            Run("back");
            Open("E5AB10002");
            Assert.Contains("Not activated | Activation", Screen);
        }

        [Fact]
        public void TypedUsEuAndIsoIds_AreSavedWithoutAsking()
        {
            // One ID of each kind named in the test; each must show on the device page and then in
            // the list without a confirm.
            foreach (var assetId in new[] { "ABCX 123457", "31 80 4550 123-2", "CSQU 305438 3" })
            {
                TypeAssetId("E5AB10001", assetId);
                Run("wait " + assetId + " | Rail car ID", "back", "wait " + assetId + " | E5AB10001");
            }
        }

        [Fact]
        public void ANonStandardId_AsksToConfirm()
        {
            TypeAssetId("E5AB10001", "HELLO");
            // Cancel keeps the typed text in the entry and sends no PATCH, as the next check
            // shows.
            Run("wait Unusual rail car ID", "tap Cancel", "wait [entry 1] Rail car ID: HELLO");
            Assert.DoesNotContain(Requests, r => r.StartsWith("PATCH"));

            // Pressing return again brings the same confirm back; Save sends the PATCH with the
            // typed text.
            Run("enter 1", "wait Unusual rail car ID", "tap Save", "wait HELLO | Rail car ID");
            Assert.Contains(Requests, r => r.StartsWith("PATCH /accounts/1001/Workspaces/all/Assets/501") && r.Contains("HELLO"));
        }

        [Fact]
        public void AnIdInstalledOnAnotherDevice_OffersItsReplacement()
        {
            // ABCX 123456 is already E5AB10001's ID, as the detail test shows, so the app offers a
            // replacement.
            TypeAssetId("E5AB10002", "ABCX 123456");
            Run("wait Replace device?", "tap Yes", "wait ABCX 123456 | Rail car ID", "back");
            // The device that had the asset shows cleared without a new search.
            Run("wait ABCX 123456 | E5AB10002", "wait No rail car ID set | E5AB10001");
            Assert.Contains(Requests, r => r.StartsWith("PUT /accounts/1001/Workspaces/all/Assets/501/ReplaceDevice"));
        }

        [Fact]
        public void AnIdOnAnotherDevice_IsTakenByRenamingThisDevicesAsset()
        {
            // First gives E5AB10002 a new ID of its own, which E5AB10001 then takes.
            TypeAssetId("E5AB10002", "ABCX 654321");
            Run("wait ABCX 654321 | Rail car ID", "back", "wait ABCX 654321 | E5AB10002");
            TypeAssetId("E5AB10001", "ABCX 654321");
            Run("wait Replace device?", "tap Yes", "wait ABCX 654321 | Rail car ID", "back");
            Run("wait ABCX 654321 | E5AB10001", "wait No rail car ID set | E5AB10002");
            // This time the request asserted is an Uninstall, not a ReplaceDevice.
            Assert.Contains(Requests, r => r.StartsWith("POST /accounts/1001/Workspaces/all/Assets/502/Uninstall"));
        }

        [Fact]
        public void ClearingTheId_UninstallsTheDevice()
        {
            // An empty ID goes through the same save, and the result is an Uninstall request.
            TypeAssetId("E5AB10001", "");
            Run("wait No rail car ID set | Rail car ID");
            Assert.Contains(Requests, r => r.StartsWith("POST /accounts/1001/Workspaces/all/Assets/501/Uninstall"));
        }

        [Fact]
        public void ABogieIQ_AsksConfirmationSideAndPosition()
        {
            TypeAssetId("BQAB30001", "ABCX 222222");
            // Confirm the install, pick the left side, try to save with no position, which is
            // refused with a message, then pick position C and save.
            Run("wait === Install device", "tap Yes", "tap Continue", "wait === Install side", "tap Left", "tap Continue",
                "wait === Bogie position", "tap Save", "wait No position", "tap OK",
                "pick 1 C", "tap Save", "wait ABCX 222222 | Rail car ID", "back", "wait ABCX 222222 | BQAB30001");
            Search("BQAB30001");
            Run("wait ABCX 222222 | Side Left, position C | BQAB30001");
            // The device page's fetch brings no side or position; the page and the list keep them.
            Open("BQAB30001");
            // The sleep lets the list take in whatever the device page's fetch brought before the
            // list line is checked.
            Run("wait Side Left, position C", "back", "sleep 1", "wait ABCX 222222 | Side Left, position C | BQAB30001");
        }

        [Fact]
        public void CameraText_FeedsTheGauge_AndSavingUploadsThePhotoAndTheOcrResult()
        {
            Open("E5AB10002");
            // The camera's light button opens the capture page, where "text" feeds typed text in
            // place of what the camera reads.
            Run("tap Rail car ID", "wait === Rail car ID", "tap camera_light", "wait === Capture rail car ID");
            Run("text HELLO");
            // Text that is not an ID gives the gauge no confidence; a well-formed ID gives high
            // confidence.
            Assert.Equal(ConfidenceLevel.None, Program.MainThread.Invoke(() => OnScreen<CaptureAssetIdConfidenceGauge>().ConfidenceLevel));
            Run("text ABCX 765432", "wait ABCX 765432");
            Assert.Equal(ConfidenceLevel.High, Program.MainThread.Invoke(() => OnScreen<CaptureAssetIdConfidenceGauge>().ConfidenceLevel));

            // The capture button fills the entry with the read ID, and Save stores it.
            Run("tap camera_dark.png", "wait [entry 1] Rail car ID: ABCX 765432", "tap Save", "wait ABCX 765432 | Rail car ID");
            Until(_ => Requests.Any(r => r.StartsWith("POST /ocr/results")), "the OCR result");
            // Split(' ')[1] takes the path from the recorded "METHOD path body" line.
            var photo = Requests.Single(r => r.StartsWith("PUT /photos/")).Split(' ')[1];
            // The OCR result must name the uploaded photo's path and carry the read ID.
            Assert.Contains(Requests, r => r.StartsWith("POST /ocr/results") && r.Contains(photo) && r.Contains("\"railCarMark\":\"ABCX 765432\""));
            // The photo must then be retrievable from the server at that path.
            Assert.True(new HttpClient().GetAsync(_address + photo).Result.IsSuccessStatusCode);
        }

        [Fact]
        public void ScanBarcode_ReturnsTheFirstValidSerial_AfterToastsThenASnackbar()
        {
            // E5AB alone is not a valid serial, so a toast shows.
            Run("tap searchbarcode", "wait close_circle", "barcode E5AB", "wait (toast) This barcode is not a valid serial number");
            for (var i = 0; i < 10; i++)
                Run("barcode NOPE" + i);
            // After ten more invalid codes a snackbar shows; a scan then gives the first valid
            // serial, the sensor one, not E5AB10001.
            Run("wait (snackbar)", "barcode W413AB000003 E5AB10001", "wait [entry 1] W413AB000003");
        }

        [Fact]
        public void ScanBarcode_AcceptsOnlyTheSerialsOfTheKindAsked()
        {
            // Resolvable here because InitializeAsync has started the app, which fills the
            // DependencyService container.
            var factory = DependencyService.Resolve<ScanBarcodeViewModel.Factory>();
            string Scan(SerialNumberValidation kind, string code)
            {
                string found = null;
                // A fresh view model of the given kind for each code; found stays null when no
                // valid-barcode event is raised.
                var viewModel = factory(kind);
                viewModel.ValidBarcodeDetected += (sender, serial) => found = serial;
                // found is read straight after Execute returns.
                viewModel.ProcessBarcode.Execute(new[] { code });
                return found;
            }

            // DeviceSerial takes a device or a sensor serial and trims the spaces around one;
            // Sensor takes only the sensor one, Default refuses it, Battery takes only its own
            // form.
            Assert.Equal("E5AB10001", Scan(SerialNumberValidation.DeviceSerial, " E5AB10001 "));
            Assert.Equal("W413AB000003", Scan(SerialNumberValidation.DeviceSerial, "W413AB000003"));
            Assert.Null(Scan(SerialNumberValidation.Sensor, "E5AB10001"));
            Assert.Equal("W413AB000003", Scan(SerialNumberValidation.Sensor, "W413AB000003"));
            Assert.Null(Scan(SerialNumberValidation.Default, "W413AB000003"));
            Assert.Equal("123456-1234567-AA", Scan(SerialNumberValidation.Battery, "123456-1234567-AA"));
            Assert.Null(Scan(SerialNumberValidation.Battery, "E5AB10001"));
        }

        [Fact]
        public void ReplaceDevice_IsReachedFromDiagnostics_AndLinksTheAsset()
        {
            Open("E4AB20001");
            // The unit's tag is placed again after the outdoor prompt, then diagnostics start and
            // lead to the Replace device page, where the asset ID is typed.
            Run("tap Advanced options", "tap Run diagnostics", "wait Go outside", "tap Continue", "place E4AB20001", "wait [button] Start", "tap Start",
                "wait Select new device 90", "tap Select new device", "wait === Replace device", "type 1 ABCX 333333", "enter 1");
            Run("wait [item] 1:");
            Search("E4AB20001");
            Run("wait ABCX 333333 | E4AB20001");
        }

        [Fact]
        public void AdvancedOptions_ShowDiagnosticsOnlyWhenTheFlagIsOn()
        {
            Open("E5AB10001");
            Run("tap Advanced options", "wait Reset device");
            Assert.Contains("[button] Run diagnostics", Screen);
            Assert.Contains("[button] Replace battery", Screen);

            // Switched off, then the phone is restarted on the same folder and storage, so tapping
            // Continue is enough to get back to the device list.
            SetDiagnosticsFlag("off");
            StartPhone();
            Run("tap Continue", "wait E5AB10001");
            Open("BQAB30001");
            Run("tap Advanced options", "wait Reset device");
            // With the flag off, both buttons are gone from the advanced options.
            Assert.DoesNotContain("Run diagnostics", Screen);
            Assert.DoesNotContain("Replace battery", Screen);
        }
    }
}
