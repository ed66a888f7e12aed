/*
 * Lets the user set a device's asset ID, either through its view model or by launching a camera
 * capture page, and hands the final asset name to whoever awaits the page's Task. The constructor
 * creates a task source, builds the view model from the serial number and model, and subscribes to
 * the view model's events. When the page disappears it runs the view model's Discard command and
 * completes the task with the current asset name, unless a capture is under way, in which case the
 * capture command completes it. Static helpers resolve navigation and page factories from
 * DependencyService to push the capture, install-side, BogieIQ confirmation and
 * discard-confirmation pages.
 */
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using ICommand = Pelvario.DeviceInstaller.UI.Commands.ICommand;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
#pragma warning disable RCS1219 // Add a blank line after the closing brace of a block.
    public partial class SetAssetIdPage : ContentPage
    {
        public SetAssetIdPage(
            string serialNumber,
            string model,
            ViewModels.Devices.SetAssetIdViewModel.Factory viewModelFactory,
            Commands.ICommandFactory commandFactory)
        {
            // Created first so Task is usable as soon as the page exists; TrySetResult is used
            // throughout, so whichever path completes it first wins and later attempts do nothing.
            this._tcs = new TaskCompletionSource<string>();
            // Assigned before InitializeComponent, so the property already holds the command while
            // the XAML loads.
            NavigateToCaptureAssetIdPage = commandFactory.Create(OnNavigateToCaptureAssetIdPage);

            InitializeComponent();

            // The same instance serves as the binding context and as the ViewModel property.
            BindingContext = ViewModel = viewModelFactory.Invoke(serialNumber, model);

            ViewModel.Saved += ViewModel_Saved;
            ViewModel.BIQConfirmationEvent += ViewModel_BIQConfirmationEvent;
            _serialNumber = serialNumber;
            _model = model;

        }

        #region overrides
        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Cleared on every appearance, so returning from the modal capture page makes the next
            // disappearance complete the task again.
            _isNavigatingToCapturePage = false;

            // The install-side handler is attached only for BogieIQ models; it is removed again in
            // OnDisappearing, so it fires only while this page is showing.
            if (UnitInfo.Models.IsBogieIQ(_model))
            {
                ViewModel.ShowInstallSide += ViewModel_ShowInstallSide;
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Runs on every disappearance, including when another page is pushed over this one.
            ViewModel.Discard.Execute(this);
            // Example: tapping capture sets the flag and pushes the camera page modally, so this
            // check stops the task from completing with the value from before the capture.
            if (!_isNavigatingToCapturePage)
            {
                this._tcs.TrySetResult(ViewModel.AssetName.CurrentValue);
            }

            if (UnitInfo.Models.IsBogieIQ(_model))
            {
                ViewModel.ShowInstallSide -= ViewModel_ShowInstallSide;
            }
        }

        #endregion

        #region private event handlers

        private async void ViewModel_Saved(object sender, AssetNameUpdatedEventArgs e)
        {
            // Popping triggers OnDisappearing, which completes the task with the saved name.
            await Navigation.PopAsync();
        }

        private async void ViewModel_BIQConfirmationEvent(object sender, ViewModels.Devices.InstallEventArgs e)
        {
            await SetBIQConfirmation(_serialNumber, e.AssetName);
        }

        private async void ViewModel_ShowInstallSide(object sender, ViewModels.Devices.InstallEventArgs e)
        {
            await SetInstallSide(_serialNumber, e.AssetName);
        }

        private async void ViewModel_ShowBIQConfirmation(object sender, ViewModels.Devices.InstallEventArgs e)
        {
            await SetBIQConfirmation(_serialNumber, e.AssetName);
        }

        #endregion

        #region private commands

        private async Task OnNavigateToCaptureAssetIdPage()
        {
            try
            {
                // Permission is requested only when the current status is not already granted.
                var cameraStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
                if (cameraStatus != PermissionStatus.Granted)
                {
                    cameraStatus = await Permissions.RequestAsync<Permissions.Camera>();
                }

                if (cameraStatus == PermissionStatus.Granted)
                {
                    this._isNavigatingToCapturePage = true;
                    // The captured value becomes both the current and the desired asset name.
                    ViewModel.AssetName.CurrentValue = ViewModel.AssetName.DesiredValue = await CaptureAssetId(ViewModel.SerialNumber, ViewModel.Model);
                    // Completed here because closing the capture page makes this page reappear and
                    // clears the flag; the TrySetResult in OnDisappearing after the pop then has
                    // no effect.
                    this._tcs.TrySetResult(ViewModel.AssetName.CurrentValue);
                    await Navigation.PopAsync();
                }
                else
                {
                    Log.Warning("User trying to capture asset id without camera permission");
                }

            }
            catch (TaskCanceledException ex)
            {
                // A canceled capture leaves this page open and its task still pending.
                Log.Warning(ex, "Canceled asset id capture");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to navigate to Capture Asset Id page");
            }
        }

        #endregion

        #region public properties

        public ViewModels.Devices.SetAssetIdViewModel ViewModel { get; }

        public ICommand NavigateToCaptureAssetIdPage { get; }

        /// <summary>
        /// Callers await this to receive the asset name once the page leaves or a capture finishes.
        /// </summary>
        public Task<string> Task => _tcs.Task;

        #endregion

        #region internal functions
        /// <summary>
        /// The short overloads resolve their dependencies from DependencyService; the longer ones
        /// take them as arguments.
        /// </summary>
        internal static Task<string> CaptureAssetId(string serialNumber, string model)
        {
            return CaptureAssetId(
                serialNumber,
                model,
                Xamarin.Forms.DependencyService.Resolve<INavigation>(),
                Xamarin.Forms.DependencyService.Resolve<CaptureAssetIdPage.Factory>());
        }

        internal async static Task<string> CaptureAssetId(
            string serialNumber,
            string model,
            INavigation navigation,
            CaptureAssetIdPage.Factory pageFactory)
        {
            var page = pageFactory(serialNumber, model);
            // Pushed modally; the result is whatever the capture page's own task completes with.
            await navigation.PushModalAsync(page);
            return await page.Task;
        }
        #endregion

        #region internal functions
        /// <summary>
        /// Finishes once the push completes, not when the pushed page closes.
        /// </summary>
        internal async static Task SetInstallSide(
        INavigation navigation,
        SetInstallSidePage.Factory setInstallSideFactory,
        string serialNumber,
        string assetName)
        {
            var page = setInstallSideFactory(serialNumber, assetName);
            await navigation.PushAsync(page);
        }
        internal static Task SetInstallSide(
            string serialNumber,
            string assetName)
        {
            return SetInstallSide(
                Xamarin.Forms.DependencyService.Resolve<INavigation>(),
                Xamarin.Forms.DependencyService.Resolve<SetInstallSidePage.Factory>(),
                serialNumber,
                assetName);
        }

        internal async static Task SetBIQConfirmation(
        INavigation navigation,
        BIQConfirmationPage.Factory setBIQConfirmation,
        string serialNumber,
        string assetName)
        {
            var page = setBIQConfirmation(serialNumber, assetName);
            await navigation.PushAsync(page);
        }
        internal static Task SetBIQConfirmation(
            string serialNumber,
            string assetName)
        {
            return SetBIQConfirmation(
                Xamarin.Forms.DependencyService.Resolve<INavigation>(),
                Xamarin.Forms.DependencyService.Resolve<BIQConfirmationPage.Factory>(),
                serialNumber,
                assetName);
        }

        #endregion

        #region confirm discard
        internal static Task<bool> ConfirmDiscardChanges()
        {
            return ConfirmDiscardChanges(
            Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
            Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
            Xamarin.Forms.DependencyService.Resolve<ConfirmPopupPage.Factory>());
        }

        internal async static Task<bool> ConfirmDiscardChanges(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            ConfirmPopupPage.Factory confirmPopupFactory)
        {
            var popup = confirmPopupFactory();
            // All three texts come from localization keys, so the wording lives in the resource
            // strings.
            popup.Heading = localizationService.GetString("Popup_DiscardRailCarId_Heading");
            popup.Body = localizationService.GetString("Popup_DiscardRailCarId_Body");
            popup.ConfirmButton = localizationService.GetString("Button_Discard");

            await popupNavigation.PushAsync(popup);
            // The answer is whatever the popup's task completes with.
            return await popup.Task;
        }
        #endregion

        /// <summary>
        /// Kept from the constructor for the event handlers and the BogieIQ model checks.
        /// </summary>
        private string _serialNumber;
        private string _model;
        private readonly TaskCompletionSource<string> _tcs;
        /// <summary>
        /// True only between starting a capture and this page appearing again.
        /// </summary>
        private bool _isNavigatingToCapturePage;

        /// <summary>
        /// Lets callers create the page from a serial number and model, with the view model and
        /// command factories supplied by whatever builds the delegate.
        /// </summary>
        public delegate SetAssetIdPage Factory(string serialNumber, string model);
    }

#pragma warning restore RCS1219 // Add a blank line after the closing brace of a block.
}
