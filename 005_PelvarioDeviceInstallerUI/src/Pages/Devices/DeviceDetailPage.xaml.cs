/*
 * Shows one device's details and routes the user's actions on it to other pages, popups and
 * toasts. The constructor stores the device's serial number, model and last-reported time, wires
 * four commands to handlers, sets the sensor list's item template, and builds the view model that
 * becomes the binding context, whose Error event is turned into toasts. Most tap and command
 * handlers first check the view model's IsBusy flag and then call a navigation helper. Every
 * helper has two overloads: one resolves the navigation service and page factory from the
 * DependencyService and hands them to the other, which creates the page, pushes it, and, for pages
 * that produce a value, awaits the page's Task.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using Pelvario.DeviceInstaller.UI.Views;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;
using Pelvario.DeviceInstaller.Core.Extensions;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDetailPage : BasePage
    {
        #region - - - - - - Fields - - - - - -

        /// <summary>
        /// Copied from the constructor arguments; most handlers navigate with _serialNumber, while
        /// removing a sensor and opening the advanced options read values from ViewModel.Device
        /// instead.
        /// </summary>
        readonly string _serialNumber;
        readonly string _model;
        readonly DateTime _lastReportedIn;

        #endregion

        #region - - - - - - Properties - - - - - -

        public DeviceDetailViewModel ViewModel { get; }

        /// <summary>
        /// Exposed as properties so bindings on the page and its sensor item views can invoke them;
        /// SelectSensor and RemoveSensor receive the tapped Sensor as the command parameter.
        /// </summary>
        public ICommand SelectSensor { get; }

        public ICommand RemoveSensor { get; }

        public ICommand AddSensor { get; }

        public ICommand ReadSensorData { get; }

        #endregion

        #region - - - - - - Constructors - - - - - -

        public DeviceDetailPage(
            ICommandFactory commandFactory,
            DeviceDetailViewModel.Factory viewModelFactory, 
            string serialNumber, 
            string model,
            DateTime lastReportedIn,
            string location,
            string side)
        {
            _serialNumber = serialNumber;
            _model = model;
            _lastReportedIn = lastReportedIn;

            // Setup properties used as commands.
            SelectSensor = commandFactory.Create<Sensor>(OnSelectSensor);
            AddSensor = commandFactory.Create(OnAddSensor);
            ReadSensorData = commandFactory.Create(OnReadSensorData);
            // The commands are get-only, so they must be assigned in the constructor; doing it
            // before InitializeComponent and before BindingContext is set means they already hold
            // values when the page's bindings first resolve.
            RemoveSensor = commandFactory.Create<Sensor>(OnRemoveSensor);

            InitializeComponent();
            // _sensors is a named element created by InitializeComponent, so this assignment must
            // come after that call; each list item's view is built by CreateSensorItemView.
            _sensors.ItemTemplate = new DataTemplate(CreateSensorItemView);

            // The same view model instance serves as both the ViewModel property and the
            // BindingContext, so code and bindings see the same state; the factory delegate takes
            // the five values the page was opened with.
            BindingContext = ViewModel = viewModelFactory(serialNumber, model, lastReportedIn, location, side);
            ViewModel.Error += ViewModel_Error;
        }

        #endregion

        #region - - - - - - ICommand Methods - - - - - -

        /// <summary>
        /// Pushes the sensor detail page for the tapped sensor, pairing it with the serial number
        /// of the device this page was opened for.
        /// </summary>
        async Task OnSelectSensor(Sensor sensor, CancellationToken cancellationToken)
        {
            await NavigateTo_SensorDetail(_serialNumber, sensor);
        }

        async Task OnAddSensor(CancellationToken cancellationToken)
        {
            try
            {
                // While the view model is busy, the tap is ignored without any feedback to the
                // user.
                if (ViewModel.IsBusy) return;

                // The current sensor list and activation flag are handed to the add page, and this
                // await finishes only when that page's Task completes, which can be long after the
                // modal appears.
                var result = await NavigateTo_AddSensor(_serialNumber, ViewModel.IsActivated, ViewModel.Sensors);

                // Without a returned sensor the whole list is reloaded through the view model's
                // Refresh command; with one, AddUpdateSensor merges just that sensor into the view
                // model.
                if (result is null)
                {
                    ViewModel.Refresh.Execute(this);
                    return;
                }

                ViewModel.AddUpdateSensor(result);
            }
            catch (TaskCanceledException tcx)
            {
                // A TaskCanceledException from the push or from the page's Task is logged as a
                // warning and swallowed, so cancelling the add flow leaves the page unchanged;
                // other exceptions are not caught here.
                Log.Warning(tcx, "Canceled adding sensor");
            }
        }

        async Task OnRemoveSensor(Sensor sensor, CancellationToken cancellationToken)
        {
            // The device serial number comes from the loaded view model's Device rather than the
            // stored field, and this completes once the modal is shown, not when it is closed.
            await NavigateTo_RemoveSensor(ViewModel.Device.SerialNumber, sensor.SerialNumber);
        }

        async Task OnReadSensorData(CancellationToken cancellationToken)
        {
            try
            {
                // The dictionary of readings returned by the read page is not used here; this
                // handler only waits for the flow to finish and logs a cancellation.
                await NavigateTo_ReadSensorData(_serialNumber);
            }
            catch (TaskCanceledException tcx)
            {
                Log.Warning(tcx, "Canceled reading sensor data");
            }
        }

        #endregion

        #region - - - - - - Events - - - - - -

        void AdvanceOptions_Tapped(object sender, EventArgs e)
        {
            if (ViewModel.IsBusy) return;
            // Opening advanced options is skipped while the view model is busy, matching the other
            // tap handlers.
            OnNavigateToAdvanceOptionsPage();
        }

        private void OnNavigateToAdvanceOptionsPage()
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var advanceOptionsPageFactory = DependencyService.Resolve<AdvanceOptionsPage.Factory>();
            // The device's reported and reset dates are nullable, so a missing value is passed to
            // the page factory as DateTime.MinValue.
            var advanceOptionsPage = advanceOptionsPageFactory(
                _serialNumber, 
                _model, 
                ViewModel.Device.LastReportedIn ?? DateTime.MinValue,
                ViewModel.Device.LastResetDate ?? DateTime.MinValue);
            // The push is started without awaiting it, so the synchronous tap handler returns at
            // once.
            _ = navigation.PushAsync(advanceOptionsPage).ConfigureAwait(false);
        }

        void AssetId_Tapped(object sender, EventArgs e)
        {
            if (ViewModel.IsBusy) return;
            // The navigation task is not awaited; OnNavigateToSetAssetIdPage catches and logs its
            // own exceptions.
            _ = OnNavigateToSetAssetIdPage().ConfigureAwait(false);
        }

        void Activation_Tapped(object sender, EventArgs e)
        {
            // The activation popup only appears for a device that is not yet activated and when
            // the view model is idle.
            if (ViewModel.IsActivated) return;
            if (ViewModel.IsBusy) return;
            _ = ShowPopup_ActivateDevice();
        }

        void ViewModel_Error(object sender, ResourceErrorEventArgs e)
        {
            // An HttpRequestException shows the short no-internet toast; any other exception shows
            // the generic error toast, which stays on screen longer.
            if(e.Exception is HttpRequestException)
            {
                ShowToast_NoInternet();
                return;
            }
            ShowToast_Error(e.Exception);
        }

        void Help_Tapped(object sender, EventArgs e)
        {
            // Help opens regardless of IsBusy, unlike the asset, activation and advanced-option
            // taps.
            _ = App.NavigateTo_About().ConfigureAwait(false);
        }

        void ConfigureNetwork_Tapped(object sender, EventArgs e)
        {
            // Network configuration also opens regardless of IsBusy, and its modal push is not
            // awaited.
            _ = NavigateTo_ComposeNetwork(_serialNumber);
        }

        #endregion

        #region - - - - - - Methods - - - - - -

        /// <summary>
        /// Waits until the asset id page's Task completes and ignores the returned value; the
        /// finally block refreshes the view model after success or a logged failure, so the page
        /// shows whatever the asset page changed.
        /// </summary>
        async Task OnNavigateToSetAssetIdPage()
        {
            try
            {
                await NavigateTo_SetAssetIdPage(_serialNumber, _model);
            }
            catch (Exception x)
            {
                Log.Error(x, "Unable to navigate to Set Asset Id page");
            }
            finally
            {
                ViewModel.Refresh.Execute(false);
            }
        }
        #endregion

        #region - - - - - - Navigation - - - - - -

        /// <summary>
        /// Pushes onto the regular navigation stack rather than modally, then awaits the page's
        /// Task, which yields the entered asset id as a string that may be null.
        /// </summary>
        internal static async Task<string?> NavigateTo_SetAssetIdPage(string serialNumber, string model, INavigation navigation, SetAssetIdPage.Factory pageFactory)
        {

            var page = pageFactory.Invoke(serialNumber, model);
            await navigation.PushAsync(page);
            var result = await page.Task;
            return result;
        }
        internal static Task<string?> NavigateTo_SetAssetIdPage(string serialNumber, string model)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var pageFactory = DependencyService.Resolve<SetAssetIdPage.Factory>();
            return NavigateTo_SetAssetIdPage(serialNumber, model, navigation, pageFactory);
        }

        /// <summary>
        /// Wrapping the page in its own NavigationPage gives the modal a separate navigation stack;
        /// the returned task completes once the modal is presented.
        /// </summary>
        internal static async Task NavigateTo_RemoveSensor(string deviceSerialNumber, string sensorSerialNumber, INavigation navigation, RemoveSensorFromNetworkPage.Factory removeSensorPageFactory)
        {
            var removeSensorPage = removeSensorPageFactory(deviceSerialNumber, sensorSerialNumber);
            var removeSensorNav = new NavigationPage(removeSensorPage);
            await navigation.PushModalAsync(removeSensorNav);
        }
        internal static Task NavigateTo_RemoveSensor(string deviceSerialNumber, string sensorSerialNumber)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var removeSensorPageFactory = DependencyService.Resolve<RemoveSensorFromNetworkPage.Factory>();
            return NavigateTo_RemoveSensor(deviceSerialNumber, sensorSerialNumber, navigation, removeSensorPageFactory);
        }

        /// <summary>
        /// Only composes an email draft through Communications: the recipient comes from a
        /// localized string and the subject embeds the serial number, e.g. serial ABC123 gives
        /// "Update Asset for Device (ABC123)".
        /// </summary>
        internal static void NavigateTo_EmailDraft_ChangeAsset(string serialNumber, Communications communications, ILocalizationService localizationService)
        {
            string email = localizationService.GetString("About_Value_Email");
            string subject = $"Update Asset for Device ({serialNumber})";
            communications.Email(email, subject);
        }
        internal static void NavigateTo_EmailDraft_ChangeAsset(string serialNumber)
        {
            var communications = DependencyService.Resolve<Communications>();
            var localizationService = DependencyService.Resolve<ILocalizationService>();
            NavigateTo_EmailDraft_ChangeAsset(serialNumber, communications, localizationService);
        }

        /// <summary>
        /// Presents the add page modally inside its own NavigationPage and awaits its Task for the
        /// added sensor, which may be null.
        /// </summary>
        private static async Task<Sensor?> NavigateTo_AddSensor(string deviceSerialNumber, bool isActivated, IEnumerable<Sensor> remoteSensors, INavigation navigation, AddSensorToNetworkPage.Factory addSensorPageFactory)
        {
            var addSensorPage = addSensorPageFactory(deviceSerialNumber, isActivated, remoteSensors);
            await navigation.PushModalAsync(new NavigationPage(addSensorPage));
            Sensor? result = await addSensorPage.Task;
            return result;
        }
        internal static Task<Sensor?> NavigateTo_AddSensor(string deviceSerialNumber, bool isActivated, IEnumerable<Sensor> remoteSensors)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var addSensorPageFactory = DependencyService.Resolve<AddSensorToNetworkPage.Factory>();
            return NavigateTo_AddSensor(deviceSerialNumber, isActivated, remoteSensors, navigation, addSensorPageFactory);
        }

        /// <summary>
        /// Shows the network composition page modally in its own NavigationPage without waiting for
        /// any result.
        /// </summary>
        private static async Task NavigateTo_ComposeNetwork(string deviceSerialNumber, INavigation navigation, ComposeNetworkPage.Factory composeNetworkPageFactory)
        {
            var composeNetworkPage = composeNetworkPageFactory(deviceSerialNumber);
            var composeNetworkNav = new NavigationPage(composeNetworkPage);
            await navigation.PushModalAsync(composeNetworkNav);
        }
        internal static Task NavigateTo_ComposeNetwork(string deviceSerialNumber)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var composeNetworkPageFactory = DependencyService.Resolve<ComposeNetworkPage.Factory>();
            return NavigateTo_ComposeNetwork(deviceSerialNumber, navigation, composeNetworkPageFactory);
        }

        /// <summary>
        /// Pushes the sensor detail page onto the current stack, not modally, so the user comes
        /// back here with the back button.
        /// </summary>
        internal async Task NavigateTo_SensorDetail(string deviceSerialNumber, Sensor sensor, INavigation navigation, SensorDetailPage.Factory sensorDetailPageFactory)
        {
            var sensorDetailPage = sensorDetailPageFactory(deviceSerialNumber, sensor);
            await navigation.PushAsync(sensorDetailPage);
        }
        internal Task NavigateTo_SensorDetail(string deviceSerialNumber, Sensor sensor)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var sensorDetailPageFactory = DependencyService.Resolve<SensorDetailPage.Factory>();
            return NavigateTo_SensorDetail(deviceSerialNumber, sensor, navigation, sensorDetailPageFactory);
        }

        internal static async Task<IDictionary<string, List<SensorReading>>> NavigateTo_ReadSensorData(INavigation navigation, ReadSensorDataPage.Factory pageFactory, string deviceSerialNumber)
        {
            // The read page gets the device serial number and an empty sensor identifier array;
            // its Task yields readings grouped in lists under string keys.
            var page = pageFactory(deviceSerialNumber, Array.Empty<ISensorIdentifier>(), "", "");
            await navigation.PushModalAsync(new NavigationPage(page));
            var result = await page.Task;
            return result;
        }
        internal static Task<IDictionary<string, List<SensorReading>>> NavigateTo_ReadSensorData(string deviceSerialNumber)
        {
            var navigation = DependencyService.Resolve<INavigation>();
            var pageFactory = DependencyService.Resolve<ReadSensorDataPage.Factory>();
            return NavigateTo_ReadSensorData(navigation, pageFactory, deviceSerialNumber);
        }
        #endregion

        #region - - - - - - Popups - - - - - -

        /// <summary>
        /// Fills a confirm popup with three localized strings, shows it animated, and waits on the
        /// popup's Task for the user's bool choice.
        /// </summary>
        internal static async Task<bool> ShowPopup_ContactSupportToChangeAsset(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory popupFactory)
        {
            var popup = popupFactory();
            popup.Heading = localizationService.GetString("DeviceDetail_Popup_ExistingAssetAssociation_Heading");
            popup.Body = localizationService.GetString("DeviceDetail_Popup_ExistingAssetAssociation_Body");
            popup.ConfirmButton = localizationService.GetString("DeviceDetail_Popup_ExistingAssetAssociation_Button_ContactSupport");
            await popupNavigation.PushAsync(popup, true);
            var result = await popup.Task;
            return result; //!The use has selected to contact support.
        }
        internal static Task<bool> ShowPopup_ContactSupportToChangeAsset()
        {
            var popupNavigation = DependencyService.Resolve<IPopupNavigation>();
            var localizationService = DependencyService.Resolve<ILocalizationService>();
            var popupFactory = DependencyService.Resolve<ConfirmPopupPage.Factory>();
            return ShowPopup_ContactSupportToChangeAsset(popupNavigation, localizationService, popupFactory);
        }
        /// <summary>
        /// Fills an image popup with localized heading, body and confirm text plus an image
        /// resource; this completes once the popup is pushed and returns no choice.
        /// </summary>
        internal static async Task ShowPopup_ActivateDevice(IPopupNavigation popupNavigation, ILocalizationService localizationService, ImagePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();
            popup.Heading = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Heading");
            popup.Body = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Body");
            popup.Image = "e5_activation";
            popup.ConfirmButton = localizationService.GetString("Button_Okay");
            popup.CancelButton = string.Empty;
            await popupNavigation.PushAsync(popup, true);
        }
        internal static Task ShowPopup_ActivateDevice()
        {
            var popupNavigation = DependencyService.Resolve<IPopupNavigation>();
            var localizationService = DependencyService.Resolve<ILocalizationService>();
            var popupFactory = DependencyService.Resolve<ImagePopupPage.Factory>();
            return ShowPopup_ActivateDevice(popupNavigation, localizationService, popupFactory);
        }
        /// <summary>
        /// Creates and shows the toast inside BeginInvokeOnMainThread, so callers on any thread can
        /// use it; the text is always the generic localized error message with the long duration.
        /// </summary>
        internal static void ShowToast_Error(Exception ex, IToast.Factory toastFactory, ILocalizationService localizationService)
        {
            Device.BeginInvokeOnMainThread(() =>
            {
                string message = localizationService.GetString("Toast_Error");
                var toast = toastFactory(message, IToast.Duration.Long);
                toast.Show();
            });
        }
        internal static void ShowToast_Error(Exception ex)
        {
            var toastFactory = DependencyService.Resolve<IToast.Factory>();
            var localizationService = DependencyService.Resolve<ILocalizationService>();
            ShowToast_Error(ex, toastFactory, localizationService);
        }
        internal static void ShowToast_NoInternet()
        {
            var toastFactory = DependencyService.Resolve<IToast.Factory>();
            var localizationService = DependencyService.Resolve<ILocalizationService>();
            ShowToast_NoInternet(toastFactory, localizationService);
        }
        internal static void ShowToast_NoInternet(IToast.Factory toastFactory, ILocalizationService localizationService)
        {
            // Like the error toast, the work is queued onto the main thread; the returned task is
            // not awaited, and the message uses the short duration.
            Device.InvokeOnMainThreadAsync(() =>
            {
                string message = localizationService.GetString("Activation_Error_NoInternet");
                var toast = toastFactory(message, IToast.Duration.Short);
                toast.Show();
            });
        }

        #endregion

        async void Debug_RemoveSensor(object sender, EventArgs e)
        { 
        }
    }

}
