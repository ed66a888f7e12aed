/*
 * Shows a device-replacement view model built from a serial number and model, and reports the
 * device's final asset name through Task. Task comes from a TaskCompletionSource whose first
 * TrySetResult wins. The result is set either when the page disappears normally or right after the
 * camera capture flow returns a scanned id. _isNavigatingToCapturePage keeps a disappearance
 * during capture from completing the result early, and OnAppearing clears it. The static helpers
 * push a capture page or a discard-confirmation popup and await that page's own Task.
 */
using System;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ReplaceDevicePage : ContentPage
    {
        private readonly TaskCompletionSource<string> _tcs;
        /// <summary>
        /// True from the camera permission grant until the page appears again, so OnDisappearing
        /// leaves Task alone while the capture page is shown.
        /// </summary>
        private bool _isNavigatingToCapturePage;

        public ReplaceDevicePage(
            string serialNumber,
            string model,
            ReplaceDeviceViewModel.Factory viewModelFactory,
            ICommandFactory commandFactory)
        {
            _tcs = new TaskCompletionSource<string>();
            NavigateToCaptureAssetIdPage = commandFactory.Create(OnNavigateToCaptureAssetIdPage);

            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory.Invoke(serialNumber, model);
            ViewModel.Saved += ViewModel_Saved;
        }

        public ReplaceDeviceViewModel ViewModel { get; }

        public ICommand NavigateToCaptureAssetIdPage { get; }

        public Task<string> Task => _tcs.Task;

        protected override void OnAppearing()
        {
            base.OnAppearing();
            _isNavigatingToCapturePage = false;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Discard runs on every disappearance, including the one caused by opening the capture
            // page.
            ViewModel.Discard.Execute(this);

            if (!_isNavigatingToCapturePage)
            {
                // If the capture flow already set the result, TrySetResult does nothing, so the
                // scanned id is kept.
                _tcs.TrySetResult(ViewModel.AssetName.CurrentValue);
            }
        }

        /// <summary>
        /// Popping this page triggers OnDisappearing, which completes Task with the current asset
        /// name.
        /// </summary>
        private async void ViewModel_Saved(object sender, AssetNameUpdatedEventArgs e) =>
            await Navigation.PopAsync();

        private async Task OnNavigateToCaptureAssetIdPage()
        {
            try
            {
                // The user is asked for camera permission only when it is not already granted. A
                // denial is only logged, and the page stays open.
                var cameraPermissionStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (cameraPermissionStatus != PermissionStatus.Granted)
                    cameraPermissionStatus = await Permissions.RequestAsync<Permissions.Camera>();

                if (cameraPermissionStatus == PermissionStatus.Granted)
                {
                    _isNavigatingToCapturePage = true;
                    // The scanned id becomes both the current and the desired asset name before it
                    // is returned and the page is popped.
                    ViewModel.AssetName.CurrentValue = ViewModel.AssetName.DesiredValue =
                        await CaptureAssetId(ViewModel.SerialNumber, ViewModel.Model);
                    _tcs.TrySetResult(ViewModel.AssetName.CurrentValue);
                    await Navigation.PopAsync();
                }
                else
                {
                    Log.Warning("User trying to capture asset id without camera permission");
                }
            }
            catch (TaskCanceledException exception)
            {
                // Cancelling the capture page's task is logged as a warning, not an error.
                Log.Warning(exception, "Canceled asset id capture");
            }
            catch (Exception exception)
            {
                Log.Error(exception, "Unable to navigate to Capture Asset Id page");
            }
        }

        /// <summary>
        /// The result is available only once the modal capture page completes its own Task.
        /// </summary>
        internal static async Task<string> CaptureAssetId(
            string serialNumber,
            string model,
            INavigation navigation,
            CaptureAssetIdPage.Factory pageFactory)
        {
            var page = pageFactory.Invoke(serialNumber, model);
            await navigation.PushModalAsync(page);
            return await page.Task;
        }

        /// <summary>
        /// Uses the navigation and page factory registered with DependencyService.
        /// </summary>
        internal static Task<string> CaptureAssetId(string serialNumber, string model) =>
            CaptureAssetId(serialNumber, model,
                DependencyService.Resolve<INavigation>(),
                DependencyService.Resolve<CaptureAssetIdPage.Factory>());

        /// <summary>
        /// Returns whatever bool the popup's Task yields once the popup completes it.
        /// </summary>
        internal static async Task<bool> ConfirmDiscardChanges(
            IPopupNavigation popupNavigation,
            DeviceInstaller.Services.ILocalizationService localizationService,
            ConfirmPopupPage.Factory confirmPopupFactory)
        {
            var popup = confirmPopupFactory.Invoke();
            popup.Heading = localizationService.GetString("Popup_DiscardRailCarId_Heading");
            popup.Body = localizationService.GetString("Popup_DiscardRailCarId_Body");
            popup.ConfirmButton = localizationService.GetString("Button_Discard");

            await popupNavigation.PushAsync(popup);
            return await popup.Task;
        }

        internal static Task<bool> ConfirmDiscardChanges() =>
            ConfirmDiscardChanges(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<DeviceInstaller.Services.ILocalizationService>(),
                DependencyService.Resolve<ConfirmPopupPage.Factory>());

        public delegate ReplaceDevicePage Factory(string serialNumber, string model);
    }
}
