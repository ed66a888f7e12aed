/*
 * Drives the app's NFC jobs end to end against a local stub server. Each test starts the server,
 * records every request the app sends, starts the app against that server and signs in. It then
 * drives the screens with text commands through `Run`, which include placing the simulated phone
 * on units and sensors. Tests check three things: the captured screen text, the simulated world's
 * devices and the recorded requests. Screen reads and view-model lookups go through
 * `Program.MainThread.Invoke`. Waits poll with their own deadlines, so a stuck screen fails with
 * its text rather than hanging.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Nfc.Stub;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Phone.Stub;
using Xamarin.Forms;

namespace App.Tests
{
    /// <summary>
    /// The NFC jobs on the phone stand-in, through the app's own container, screens
    /// and view models, with the phone laid on the simulated units and sensors: a fresh server and
    /// phone per test, signed in to account 1001, on the device E5AB10001.
    /// </summary>
    public sealed class NfcWorkflowTests : IAsyncLifetime
    {
        /// <summary>
        /// A new folder per test instance; the GUID in "N" form (32 hex digits, no hyphens) keeps
        /// runs from sharing app data.
        /// </summary>
        private readonly string _home = Path.Combine(Path.GetTempPath(), "nfc-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// Filled by the server middleware and read by the test thread, so every access takes a
        /// lock on the list itself.
        /// </summary>
        private readonly List<string> _requests = new List<string>();
        private WebApplication _server;

        public async Task InitializeAsync()
        {
            // The data folder is set first so the `.split` file below lands where the app will
            // look, before `Program.Start` runs.
            Program.UseDataFolder(_home);
            File.WriteAllText(Path.Combine(_home, ".split"), "show_diagnostics on");
            // Port 0 lets the system choose a free port, and the real address is read back from
            // `_server.Urls` once the server has started.
            _server = Stubs.Server.BackEnd.Build(new[] { "--port", "0", "--Logging:LogLevel:Default", "Warning" });
            // Added before `StartAsync`, so every request is logged as "METHOD path?query" (for
            // example "POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Reset") before the
            // back end handles it.
            _server.Use(async (HttpContext ctx, Func<Task> next) =>
            {
                lock (_requests)
                    _requests.Add($"{ctx.Request.Method} {ctx.Request.Path}{ctx.Request.QueryString}");
                await next();
            });
            await _server.StartAsync();
            // This must follow `StartAsync`: only then does `_server.Urls` hold the bound port the
            // app is pointed at.
            Program.Start(SimulatedWorld.Load(), Program.Settings(_server.Urls.First()));
            // The start page is captured before Continue replaces it, so it can be sent its
            // disappearing event below.
            var start = Program.MainThread.Invoke(() => Application.Current.MainPage);
            Run("tap Continue");
            // The replaced start page is told it is gone, as the phone's platform does, so its scan
            // stops reading the tags laid on below.
            Program.MainThread.Invoke(() => start.SendDisappearing());
            // Sign-in only ends once the device list shows E5AB10001, and the next commands open
            // that device.
            SignIn();
            // The last wait ensures the device page has loaded its sensors before any test starts
            // tapping.
            Run("tap E5AB10001", "wait === E5AB10001", "wait [tap] Activated | Activation", "wait W414AB000002 | Temperature sensor");
        }

        /// <summary>
        /// Accepts the terms and signs in, as far as the phone's stored settings (kept for the
        /// process) still ask, up to the device list.
        /// </summary>
        private static void SignIn()
        {
            // A 30-second limit on the whole sign-in; each pass checks it and fails with the
            // current screen text.
            var until = DateTime.UtcNow.AddSeconds(30);
            // Each pass handles whichever screen is showing. Terms pages are accepted. On the
            // activation page the code is typed and the licence that follows is accepted. Any
            // other screen is just polled again after 200 ms.
            while (!Screen.Contains("E5AB10001"))
            {
                Assert.True(DateTime.UtcNow < until, "signed in\n" + Screen);
                if (Screen.Contains("Last updated") || Screen.Contains("its licence agreement"))
                    Run("tap Accept");
                else if (Screen.Contains("[entry 2] Activation code"))
                    Run("type 1 RAILCO", "type 2 ACT100", "tap Activate", "wait its licence agreement", "tap Accept");
                Thread.Sleep(200);
            }
        }

        /// <summary>
        /// Only the server is stopped here; the app keeps running in the process, which is why
        /// sign-in copes with settings kept from earlier tests.
        /// </summary>
        public async Task DisposeAsync() => await _server.DisposeAsync();

        /// <summary>
        /// Runs each command in order, and the first failure stops the rest.
        /// </summary>
        private static void Run(params string[] lines)
        {
            foreach (var line in lines)
            {
                try
                {
                    Program.Run(line);
                }
                catch (Exception e) when (e is TimeoutException || e is ArgumentException)
                {
                    // Timeouts and bad commands are re-thrown with the screen text appended; every
                    // other exception passes through unchanged.
                    throw new Exception(e.Message + "\n" + Screen, e);
                }
            }
        }

        /// <summary>
        /// Taps until the next screen shows: the device page takes no tap while it refreshes.
        /// </summary>
        private static void TapUntil(string tap, string next)
        {
            // The tap is repeated every 300 ms until `next` appears, ignoring case, for at most 30
            // seconds.
            var until = DateTime.UtcNow.AddSeconds(30);
            while (!Screen.Contains(next, StringComparison.OrdinalIgnoreCase))
            {
                Assert.True(DateTime.UtcNow < until, next + "\n" + Screen);
                Run("tap " + tap);
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// The screen is captured on the app's main thread; every assertion and wait in this class
        /// reads the UI through this property.
        /// </summary>
        private static string Screen => Program.MainThread.Invoke(() => Program.Screen.Capture().Text);

        /// <summary>
        /// Returns a snapshot copy, so callers can enumerate it while the middleware keeps adding.
        /// </summary>
        private List<string> Requests
        {
            get
            {
                lock (_requests)
                    return _requests.ToList();
            }
        }

        /// <summary>
        /// Waits a while for the request: the app sends some (the new label, the diagnostics log)
        /// after the screen has moved on.
        /// </summary>
        private bool Requested(string request) => SpinWait.SpinUntil(() => Requests.Contains(request), 10000);

        /// <summary>
        /// Searches the navigation stack, then the modal stack, expanding each `NavigationPage`
        /// into its own stack, and returns the binding context of the last page whose context is
        /// `T`. This is the page pushed most recently. `Last` throws if no page matches.
        /// </summary>
        private static T ViewModel<T>() => Program.MainThread.Invoke(() =>
            (T)Application.Current.MainPage.Navigation.NavigationStack.Concat(Application.Current.MainPage.Navigation.ModalStack)
                .Where(p => p != null).SelectMany(p => p is NavigationPage n ? n.Navigation.NavigationStack : new[] { p })
                .Last(p => p.BindingContext is T).BindingContext);

        /// <summary>
        /// The device page can ignore taps while refreshing, so Advanced options is tapped until
        /// the Reset device entry shows.
        /// </summary>
        private static void OpenReset()
        {
            TapUntil("Advanced options", "Reset device");
            Run("tap Reset device", "wait [button] Reset");
        }

        /// <summary>
        /// From the unit's page, adds the load sensor to the unit through the add-sensor steps.
        /// </summary>
        private static void AddSensor(string unit, string sensor)
        {
            // The phone is placed on the unit, then the sensor, then the unit again; each
            // placement comes just before the button for that step. The final wait expects the
            // sensor's row on the unit page to read "Load sensor | Loaded".
            TapUntil("Add sensor", "Activate the device");
            Run("tap OK", "wait Sensor serial number",
                "type 1 " + sensor, "tap Select sensor", "wait [button] Prepare device",
                "place " + unit, "tap Prepare device", "wait [button] Configure sensor",
                "place " + sensor, "tap Configure sensor", "wait [button] Configure device",
                "place " + unit, "tap Configure device", $"wait {sensor} | Load sensor | Loaded");
        }

        /// <summary>
        /// Passes the intro page of the diagnostics flow and waits for its Start button.
        /// </summary>
        private static void OpenDiagnostics() => Run("tap Run diagnostics", "wait [button] Continue", "tap Continue", "wait [button] Start");

        [Fact]
        public void ResetDevice_ResetsThePlacedUnit_RecordsIt_AndGoesBackToTheDevice()
        {
            OpenReset();
            // Placing the unit before tapping Reset gives the NFC read a tag to find as soon as
            // the step begins.
            Run("place E5AB10001", "tap Reset", "wait Device E5AB10001 has been reset", "tap OK", "wait === E5AB10001");
            Assert.True(Requested("POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Reset"));
            TapUntil("Advanced options", "Reset device");
            // The record shows in the Advanced options section, stamped with today's local date in
            // MM/dd/yyyy form.
            Assert.Contains("Last reset " + DateTime.Now.ToString("MM/dd/yyyy"), Screen);
        }

        [Fact]
        public void RunDiagnostics_PassesAndIsLogged_ThenIsRefusedASecondTimeTooSoon()
        {
            TapUntil("Advanced options", "Run diagnostics");
            OpenDiagnostics();
            Run("place E5AB10001", "tap Start", "wait Device E5AB10001 passed the diagnostics");
            Assert.True(Requested("POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Diagnostics"));

            Run("tap OK", "wait === E5AB10001");
            TapUntil("Advanced options", "Run diagnostics");
            OpenDiagnostics();
            // The second start places no unit: the refusal comes before any NFC read, and the
            // request count below proves nothing was sent.
            Run("tap Start", "wait ran on this device a short while ago");
            Assert.Equal(1, Requests.Count(r => r.EndsWith("/Diagnostics")));
        }

        [Fact]
        public void BatteryReplacement_TakesTheSevenSteps_RecordsTheBattery_ThenOpensDiagnostics()
        {
            TapUntil("Advanced options", "Replace battery");
            // The old battery number is typed by hand. The new one comes from a simulated barcode
            // scan, and the entry must show it before Save is tapped. The label check needs the
            // unit placed again.
            Run("tap Replace battery", "wait I have read the manual",
                "tap I have read the manual", "wait [button] Check", "place E5AB10001", "tap Check",
                "wait Old battery", "type 1 123456-1234567-AA", "tap Save",
                "wait Battery taken out", "tap Battery taken out",
                "wait Fit the new battery", "tap searchbarcode", "wait close_circle", "barcode 654321-7654321-V", "wait [entry 1] 654321-7654321-V", "tap Save",
                "wait Device label", "type 1 E5AB10001", "tap Continue",
                "wait Check the label", "tap Check", "place E5AB10001", "wait Go outside");
            // The query carries the scanned new battery number, not the typed old one.
            Assert.True(Requested("POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Battery?batterySerialNumber=654321-7654321-V"));
        }

        [Fact]
        public void AddSensor_JoinsTheSensorToTheUnitsNetwork_AndStoresItsReading()
        {
            AddSensor("E5AB10001", "W413AB000003");

            var unit = Program.Nfc.World.Find("E5AB10001");
            var sensor = Program.Nfc.World.Find("W413AB000003");
            Assert.Equal(unit.NetworkId, sensor.NetworkId);
            // Joining requires two things: the same network id on both devices, and the sensor's
            // MAC address in the unit's access list.
            Assert.Contains(sensor.MacAddress, unit.Acl);
        }

        [Fact]
        public void AddSensor_ToAUnitWithoutANetwork_JoinsItWithNewCredentialsFromTheServer()
        {
            // Goes back to the device list and opens the second unit, which starts with no
            // network.
            Run("back", "wait [menu] Devices", "tap E5AB10002", "wait === E5AB10002");
            AddSensor("E5AB10002", "W413AB000003");

            var unit = Program.Nfc.World.Find("E5AB10002");
            // A network id of 0 means no network, so a non-zero id shows one was assigned.
            Assert.NotEqual(0, unit.NetworkId);
            Assert.Equal(unit.NetworkId, Program.Nfc.World.Find("W413AB000003").NetworkId);
            // `StartsWith` accepts the request whatever query string it carries.
            Assert.Contains(Requests, r => r.StartsWith("POST /accounts/1001/Workspaces/all/Devices/E5AB10002/NetworkCredentials"));
        }

        [Fact]
        public void RemoveSensor_FromItsDetail_TakesItOffTheUnitAndTheServer()
        {
            Run("tap W401AB000001", "wait === Sensor", "tap Remove sensor", "wait [button] Find sensor",
                "place W401AB000001", "tap Find sensor", "wait [button] Configure device",
                "place E5AB10001", "tap Configure device", "wait [button] Switch off sensor",
                "place W401AB000001", "tap Switch off sensor", "wait === E5AB10001");

            Assert.DoesNotContain("W401AB000001", Screen);
            // Removing the sensor takes its MAC address out of the unit's access list, and the
            // recorded requests hold a DELETE naming the sensor.
            Assert.DoesNotContain(Program.Nfc.World.Find("W401AB000001").MacAddress, Program.Nfc.World.Find("E5AB10001").Acl);
            Assert.Contains(Requests, r => r.StartsWith("DELETE ") && r.Contains("W401AB000001"));
        }

        [Fact]
        public void ComposeNetwork_SetsUpTheUnitThenEachSensor_AndValidates()
        {
            TapUntil("Set up network", "Configure Network");
            // A field that is not hex leaves the page as it is.
            Run("type 1 E5 E5AB10001 0G 00 18 00", "tap Configure Network", "wait [button] Configure Network");
            // Each typed line lists a prefix, a serial and hex fields. Placing E5AB10002 first is
            // refused with both serials named, and the flow waits for the expected unit. After
            // that, the sensor is configured and the network is checked on the unit.
            Run("type 1 E5 E5AB10001 01 00 18 00\\n413 W413AB000003 03 00 04 00", "tap Configure Network",
                "wait [button] Configure device", "place E5AB10002", "tap Configure device", "wait Found E5AB10002, but expected E5AB10001.",
                "place E5AB10001", "tap Configure device",
                "wait [button] Configure sensor", "place W413AB000003", "tap Configure sensor",
                "wait [button] Check network", "place E5AB10001", "tap Check network",
                "wait The network is set up", "tap Done", "wait === E5AB10001");

            var unit = Program.Nfc.World.Find("E5AB10001");
            var sensor = Program.Nfc.World.Find("W413AB000003");
            Assert.Equal(unit.NetworkId, sensor.NetworkId);
            // The fifth fields typed above are read as hex: "18" for the unit gives 0x18 (24), and
            // "04" for the sensor gives 4.
            Assert.Equal(0x18, unit.DeviceIdentifier.Component);
            Assert.Equal(4, sensor.DeviceIdentifier.Component);
        }

        [Fact]
        public void ReadSensorData_ReadsTheUnitsSensors_AndStoresTheReadings()
        {
            Run("tap Read sensor data", "wait [button] Read sensors", "place E5AB10001", "tap Read sensors", "wait === E5AB10001");
            var today = DateTime.Now.ToString("MM/dd/yyyy");
            // Each row is serial, kind, reading and the local date of the reading.
            Assert.Contains("W401AB000001 | Hatch sensor | Closed | " + today, Screen);
            Assert.Contains("W414AB000002 | Temperature sensor | 4.5 °C | " + today, Screen);
        }

        [Fact]
        public void SensorDetail_SetsTheLabelInAPopup_AndRefreshes()
        {
            Run("tap W401AB000001", "wait === Sensor");
            // The readings the sensor came with show at once.
            Assert.DoesNotContain("No readings", Screen);
            // The label is set through the popup, then checked again after a refresh, showing the
            // stored value survives the reload.
            Run("tap Hatch 1", "wait [button] SET", "type 1 Hatch 2 rear", "tap SET",
                "wait Hatch 2 rear | Location", "tap refresh", "wait Hatch 2 rear | Location");
            Assert.True(Requested("PATCH /accounts/1001/Workspaces/all/Sensors/W401AB000001"));
        }

        [Fact]
        public void AUnitThatIsNotTheExpectedOne_IsNamedAndRefused()
        {
            OpenReset();
            // E4AB20001 is a different unit from the one whose page is open, so the reset is
            // refused before anything is sent.
            Run("place E4AB20001", "tap Reset", "wait Found E4AB20001, but expected E5AB10001.");
            Assert.DoesNotContain("POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Reset", Requests);

            // Another sensor than the one being added.
            Run("tap close", "wait Replace battery", "back", "wait === E5AB10001");
            TapUntil("Add sensor", "Activate the device");
            // The same add-sensor steps as `AddSensor`, but the sensor placed at Configure sensor
            // is not the selected one.
            Run("tap OK", "wait Sensor serial number", "type 1 W413AB000003", "tap Select sensor", "wait [button] Prepare device",
                "place E5AB10001", "tap Prepare device", "wait [button] Configure sensor",
                "place W415AB000004", "tap Configure sensor", "wait Found W415AB000004, but expected W413AB000003.");
            // The wrong sensor is left with network id 0, so it was never joined.
            Assert.Equal(0, Program.Nfc.World.Find("W415AB000004").NetworkId);
        }

        [Fact]
        public void AUnitTakenAwayMidStep_GivesTheConnectionMessage()
        {
            OpenReset();
            // The reset page's view model is found before Reset is tapped, so the handler below is
            // in place for the whole step.
            var viewModel = ViewModel<ResetDeviceViewModel>();
            viewModel.PropertyChanged += (sender, e) =>
            {
                // The tag is removed exactly when the step reports reading the unit, so the NFC
                // read fails partway through.
                if (e.PropertyName == nameof(viewModel.CurrentStepStatus) && viewModel.CurrentStepStatus == "Reading the device")
                    Program.Nfc.TakeAway();
            };
            Run("place E5AB10001", "tap Reset", "wait (snackbar) Something went wrong with NFC. Try again.");
            // The failed read stops the flow before the reset is recorded on the server.
            Assert.DoesNotContain("POST /accounts/1001/Workspaces/all/Devices/E5AB10001/Reset", Requests);

            // Taken away while diagnostics read the file list, the run ends as a possible problem.
            // The phone's preferences last for the process, so an earlier run's wait is cleared.
            Xamarin.Essentials.Preferences.Set("diagnostic_run_times", "");
            Run("tap close", "wait Replace battery", "tap Run diagnostics", "wait [button] Continue", "tap Continue", "wait [button] Start");
            var diagnostics = ViewModel<RunDiagnosticsViewModel>();
            diagnostics.PropertyChanged += (sender, e) =>
            {
                // The same trick for diagnostics, but here the removal comes while the file list
                // is read; the run reports a possible problem rather than an NFC error.
                if (e.PropertyName == nameof(diagnostics.CurrentStepStatus) && diagnostics.CurrentStepStatus == "Reading the file list")
                    Program.Nfc.TakeAway();
            };
            Run("place E5AB10001", "tap Start", "wait Possible problem found");
        }
    }
}
