using System;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Nfc.Stub;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.UI.PopupsPages;
using Pelvario.DeviceInstaller.UI.ViewModels.Pages;
using Phone.Stub;
using Xamarin.Forms;
using UiApp = Pelvario.DeviceInstaller.UI.App;

namespace App.Tests
{
    /// <summary>
    /// One app on the phone stand-in, started through the app's own container, against the back
    /// end's stand-in started here on a free port of 127.0.0.1.
    /// </summary>
    public class PhoneFixture
    {
        public PhoneFixture()
        {
            // The database and the phone's stored settings go to a fresh folder.
            Program.UseDataFolder(Path.Combine(Path.GetTempPath(), "app-tests-" + Guid.NewGuid().ToString("N")));
            // Port "0" lets the server take a free port; the address it really bound is read from
            // Urls once StartAsync has finished.
            var server = Stubs.Server.BackEnd.Build(new[] { "--port", "0", "--Logging:LogLevel:Default", "Warning" });
            // Wait() blocks because a constructor cannot await.
            server.StartAsync().Wait();
            ServerAddress = server.Urls.First();
            // MainThread and Nfc are copied from Program right after this start, so they keep
            // pointing at this app even if a later Program.Start in the process changes Program's
            // own values.
            App = Program.Start(SimulatedWorld.Load(), Program.Settings(ServerAddress));
            MainThread = Program.MainThread;
            Nfc = Program.Nfc;
        }

        public string ServerAddress { get; }

        public UiApp App { get; }

        public MainThread MainThread { get; }

        public SimulatedNfcAdapter Nfc { get; }

        /// <summary>
        /// Runs on this app's main thread, with this app as the current one (other tests may
        /// start apps of their own in this process).
        /// </summary>
        public T OnMain<T>(Func<T> function) => MainThread.Invoke(() =>
        {
            // Set inside the delegate, so the code in function sees this app when it reads
            // Application.Current.
            Application.Current = App;
            return function();
        });

        /// <summary>
        /// Only the function runs on the main thread; the test thread then waits on the returned
        /// task, and GetResult rethrows a failure as the task's own exception rather than an
        /// AggregateException.
        /// </summary>
        public void OnMain(Func<Task> function) => OnMain<Task>(function).GetAwaiter().GetResult();
    }

    /// <summary>
    /// The tests of the one app share it.
    /// </summary>
    [CollectionDefinition("Phone")]
    public class PhoneCollection : ICollectionFixture<PhoneFixture>
    {
    }

    [Collection("Phone")]
    public class AppStartTests
    {
        private readonly PhoneFixture _phone;

        public AppStartTests(PhoneFixture phone) => _phone = phone;

        /// <summary>
        /// Used by the navigation test to read the navigation and modal stacks.
        /// </summary>
        private NavigationPage Root => (NavigationPage)_phone.App.MainPage;

        [Fact]
        public void Start_OpensOnTheTagScanningPage_AndReadsAPlacedUnit()
        {
            // The app opens on a GenericPage wrapper whose RootPage carries the view model as its
            // binding context.
            var start = Assert.IsType<GenericPage<TagScanningPage, TagScanningPageViewModel>>(_phone.App.MainPage);
            var viewModel = Assert.IsType<TagScanningPageViewModel>(start.RootPage.BindingContext);

            // OnAppearing is called on the main thread before the tag is placed.
            _phone.OnMain(() => { viewModel.OnAppearing(); return Task.CompletedTask; });
            _phone.Nfc.Place("E5AB10001");
            // Polls every 100 ms for up to 60 seconds; if time runs out, the ?. below makes the
            // check fail on the serial rather than throw a NullReferenceException.
            var until = DateTime.UtcNow.AddSeconds(60);
            while (viewModel.UnitInfo == null && DateTime.UtcNow < until)
                Task.Delay(100).Wait();

            Assert.Equal("E5AB10001", viewModel.UnitInfo?.SerialNumber);
            Assert.Equal("E5", viewModel.UnitInfo.Model);
        }

        [Fact]
        public void PushAndPop_ModalFirst_ThenTheStack_ThenToTheRoot()
        {
            var app = _phone.App;
            // Index 0 of the stack is the root, so the two pushes land at indexes 1 and 2.
            _phone.OnMain(app.PushCommissionNewDevice);
            _phone.OnMain(app.PushDeviceConfiguration);
            Assert.IsType<GenericPage<CommissionNewDevicePage, CommissionNewDevicePageViewModel>>(Root.Navigation.NavigationStack[1]);
            Assert.IsType<GenericPage<DeviceConfigurationPage, DeviceConfigurationPageViewModel>>(Root.Navigation.NavigationStack[2]);

            // Pushes a modal so that the first PopTopPage has one to remove: the modal stack
            // empties while the three-page stack stays.
            _phone.OnMain(() => Root.Navigation.PushModalAsync(new ContentPage()));
            _phone.OnMain(app.PopTopPage);
            Assert.Empty(Root.Navigation.ModalStack);
            Assert.Equal(3, Root.Navigation.NavigationStack.Count);

            // With no modal left, the pop takes the top of the stack: 3 pages become 2.
            _phone.OnMain(app.PopTopPage);
            Assert.Equal(2, Root.Navigation.NavigationStack.Count);

            _phone.OnMain(app.PushDeviceConfiguration);
            // PopToRoot leaves only the root, which here is a TagScanningPage itself rather than
            // the GenericPage wrapper seen as MainPage.
            _phone.OnMain(app.PopToRoot);
            Assert.IsType<TagScanningPage>(Assert.Single(Root.Navigation.NavigationStack));
        }

        [Fact]
        public void ResetDevicePopup_IsRefusedWithoutAPopupService_AndShownThroughIt()
        {
            var app = _phone.App;
            // Throws checks for exactly Exception, not a subclass.
            Assert.Throws<Exception>(() => app.PushResetDevicePopup());

            var popups = new RecordingPopupService();
            app.SetPopupService(popups);
            app.PushResetDevicePopup();
            Assert.Equal("DEVICE RESET", popups.Title);
        }

        /// <summary>
        /// Keeps only the last title; the message is dropped.
        /// </summary>
        private class RecordingPopupService : IPopupService
        {
            public string Title { get; private set; }

            public void DisplayAlert(string title, string message) => Title = title;
        }
    }

    /// <summary>
    /// The start page's device configuration on a phone of its own (no back end is called).
    /// </summary>
    public class DeviceConfigurationTests
    {
        [Fact]
        public void DeviceConfiguration_ReadsTheUnitsNetwork_AFactoryDefaultOneWhenItHasNone()
        {
            Program.UseDataFolder(Path.Combine(Path.GetTempPath(), "configuration-tests-" + Guid.NewGuid().ToString("N")));
            // Program's static state now points at this app; the shared fixture keeps its own
            // copies.
            Program.Start(SimulatedWorld.Load(), Program.Settings("http://127.0.0.1:9"));
            foreach (var line in new[] { "place E4AB20001", "wait Unit E4AB20001 (E4) read", "tap Device configuration", "wait === Device configuration", "wait Factory default" })
                Program.Run(line);
        }
    }
}
