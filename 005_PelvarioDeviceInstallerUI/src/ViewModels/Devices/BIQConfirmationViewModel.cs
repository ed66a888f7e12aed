/*
 * Drives a yes/no confirmation step for installing a device against an asset, then either hands
 * off to the next step or installs directly. Tapping an image records the choice in
 * _BIQConfirmation and swaps the check images, and SetConfirmationSideCommand later reads that
 * choice. On "No", PreformInstall calls the installer helper and raises Saved on success. If the
 * device is already installed, it looks up the existing asset, asks the user to confirm
 * replacement, and then replaces it or raises BackEvent. Popups come from DependencyService and
 * show localized text.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.UI.Constants;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Autofac;
using Autofac.Features.AttributeFilters;
using Rg.Plugins.Popup;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;
using static Pelvario.DeviceInstaller.UI.Events.ConfirmDeviceInstallEventArgs;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class BIQConfirmationViewModel : BaseViewModel
    {

        /// <summary>
        /// Autofac delegate factory: callers supply serialNumber and assetName, and the container
        /// resolves the other constructor parameters.
        /// </summary>
        public delegate BIQConfirmationViewModel Factory(string serialNumber, string assetName);

        public event EventHandler Saved;
        public event EventHandler BIQConfirmationSet;
        public event EventHandler BackEvent;
        /// <summary>
        /// Holds one of the AddingBIQConfirmation values and starts at None until an image is
        /// tapped.
        /// </summary>
        private string _BIQConfirmation = AddingBIQConfirmation.None;
        private IPopupNavigation _popupNavigation;
        private Helpers.DeviceInstallerHelper _deviceInstallerHelper;
        private ILocalizationService _localizationService;
        protected int AccountId { get; }
        protected string Workspace { get; }
        public string BIQConfirmation { get => _BIQConfirmation; private set => SetProperty(ref _BIQConfirmation, value); }
        private readonly ResourceWrapper<Pelvario.DeviceInstaller.Core.Entities.Device> _device;
        private ImageSource _yesImageSource;
        private ImageSource _noImageSource;
        public ImageSource YesImageSource { get => _yesImageSource; set { SetProperty(ref _yesImageSource, value); } }
        public ImageSource NoImageSource { get => _noImageSource; set { SetProperty(ref _noImageSource, value); } }
        private string _selectedLocation = "";
        /// <summary>
        /// Static and shared by every instance; PreformInstall passes it as both location arguments
        /// to InstallAsset and ReplaceAsset.
        /// </summary>
        public static string LocationConstant = "wagon";
        private string _serialNumber;
        public string SerialNumber { get => _serialNumber; set { SetProperty(ref _serialNumber, value); } }
        private string _assetName;
        public string AssetName { get => _assetName; set { SetProperty(ref _assetName, value); } }
        private string _selectedSide = "";
        public string SelectedLocation
        {
            get => _selectedLocation;
            set { SetProperty(ref _selectedLocation, value); }
        }
        private IAssetsApiClient _assetsApiClient;
        public ICommand ImageTappedCommand { get; set; }
        public ICommand SetConfirmationSideCommand { get; set; }
        public ICommand PerformInstall { get; set; }
        public ICommand PushToSelectSide { get; set; }


        /// <summary>
        /// Account and workspace are read from preferences once here, so later changes to
        /// preferences do not reach this instance.
        /// </summary>
        public BIQConfirmationViewModel(
            IAssetsApiClient assetsApiClient, string serialNumber, string assetName,
            IPreferences preferences,
            IPopupNavigation popupNavigation,
            Helpers.DeviceInstallerHelper.Factory deviceInstallHelperFactory
            )
        {
            ImageTappedCommand = new Command<string>(ImageTapped);
            // Both images start unchecked, so the screen shows no choice, which matches the None
            // state of _BIQConfirmation.
            YesImageSource = ImageSource.FromFile("white_nocheck.png");
            NoImageSource = ImageSource.FromFile("white_nocheck.png");
            SetConfirmationSideCommand = new Command(SetConfirmationResponse);
            _assetsApiClient = assetsApiClient;
            _serialNumber = serialNumber;
            _assetName = assetName;
            Workspace = preferences.Workspace;
            AccountId = preferences.SelectedAccountId;
            // Each view model gets its own helper instance from the injected factory.
            _deviceInstallerHelper = deviceInstallHelperFactory();
        }

        /// <summary>
        /// Only the exact lowercase strings "yes" and "no" are handled; any other command parameter
        /// changes neither the images nor the choice.
        /// </summary>
        private void ImageTapped(string tappedSide)
        {
            if (tappedSide == "yes")
            {
                YesImageSource = ImageSource.FromFile("yellow_check.png");
                NoImageSource = ImageSource.FromFile("white_nocheck.png");
                // Writes the backing field directly, so the BIQConfirmation property setter and
                // SetProperty are not called here.
                _BIQConfirmation = AddingBIQConfirmation.Yes;
            }
            else if (tappedSide == "no")
            {
                NoImageSource = ImageSource.FromFile("yellow_check.png");
                YesImageSource = ImageSource.FromFile("white_nocheck.png");
                _BIQConfirmation = AddingBIQConfirmation.No;
            }
        }

        /// <summary>
        /// With None selected this does nothing: neither branch runs, so no event is raised and no
        /// alert is shown.
        /// </summary>
        private void SetConfirmationResponse()
        {
            if (_BIQConfirmation == AddingBIQConfirmation.Yes)
            {
                // On "Yes" no install happens here; the subscriber decides the next step.
                BIQConfirmationSet?.Invoke(this, null);
            }
            else if (_BIQConfirmation == AddingBIQConfirmation.No)
            {
                PreformInstall();
            }
        }

        /// <summary>
        /// Async void, so callers cannot await it; failures inside the outer try are only logged or
        /// shown as popups.
        /// </summary>
        private async void PreformInstall()
        {
            if (_BIQConfirmation == AddingBIQConfirmation.None)
            {
                Serilog.Log.Information("Cannot continue without a confirmation choice");
                await ShowAlert_NonSelected();
                return;
            }
            else
            {
                try
                {
                    // On success this returns true; a false result is logged and nothing else
                    // happens, so the user stays on this screen.
                    var saveWasSucessful = await _deviceInstallerHelper.InstallAsset(
                        AccountId,
                        Workspace,
                        _serialNumber,
                        _assetName,
                        LocationConstant,
                        LocationConstant
                        );

                    Log.Information($"Save was sucessful? {saveWasSucessful}");

                    if (saveWasSucessful)
                    {
                        // Saved is raised on the main thread because subscribers may navigate or
                        // touch UI.
                        Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
                        {
                            Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(_assetName));
                        });
                    }
                }
                catch (DeviceAlreadyInstalledException)
                {
                    try
                    {
                        // Fallbacks for the lookup below: an empty serial and asset id 0 until an
                        // existing asset is found.
                        var currentlyInstalledDevice = "";
                        var assetId = 0;

                        // A null asset name is sent as an empty string, and only the first
                        // returned item is used.
                        var existingAssets = await _assetsApiClient.AssetsAsync(AccountId, Workspace, _assetName ?? "");
                        if (existingAssets != null && existingAssets.Items.Count > 0)
                        {
                            var existingAsset = existingAssets.Items.First();
                            var deviceSerial = existingAsset.DeviceSerial;
                            // Explicit cast to int, because ReplaceAsset takes the id as an int.
                            assetId = (int)existingAsset.AssetId;
                            // For a comma-separated serial such as "A,B,C", Split yields three
                            // parts and Last gives "C", the serial shown in the dialog. A null
                            // serial leaves parts null, the comparison is false, and null is
                            // passed on. An empty string splits into one empty part.
                            var parts = deviceSerial?.Split(',');
                            currentlyInstalledDevice = parts?.Count() > 0 ? parts.Last() : deviceSerial;
                        }
                        else
                        {
                            // With no matching asset, the method returns after logging; no popup
                            // is shown and no event is raised.
                            Log.Error("Unable to find matching asset");
                            return;
                        }

                        Log.Information("Show confirm replacement dialog");
                        // Waits until the user answers the confirmation popup.
                        if (await ConfirmAssetReplacement(currentlyInstalledDevice))
                        {
                            if (await _deviceInstallerHelper.ReplaceAsset(
                                AccountId,
                                Workspace,
                                _serialNumber,
                                assetId,
                                _assetName,
                                LocationConstant,
                                LocationConstant
                                ))
                            {
                                // Unlike the first install path, Saved is raised here without
                                // switching to the main thread.
                                Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(_assetName));
                            }
                        }
                        else
                        {
                            // Declining the replacement raises BackEvent so the subscriber can
                            // leave the flow.
                            BackEvent?.Invoke(this, new EventArgs());
                        }
                    }
                    catch (Exception x)
                    {
                        // Errors from the lookup, the dialog or the replacement are only logged
                        // here and do not reach the outer catch blocks.
                        Log.Error(x, "Unable to replace installed device");
                    }
                }
                catch (UnexpectedInstallException)
                {
                    // The user must dismiss the error popup first; Saved is then raised with null
                    // event args rather than an asset name.
                    await ShowAlert_UnexpectedError();
                    Saved?.Invoke(this, null);
                    return;

                }
                catch (Exception x)
                {
                    // Catches any other exception from InstallAsset or the success handling and
                    // only logs it.
                    Log.Error(x, "Unable to show confirmation dialog");
                }
            }
        }

        #region popups
        /// <summary>
        /// Convenience overload that resolves its dependencies from DependencyService; the overload
        /// below takes them as parameters, so it can be called with supplied instances.
        /// </summary>
        internal Task ShowAlert_NonSelected() => ShowAlert_NonSelected(DependencyService.Resolve<IPopupNavigation>(), DependencyService.Resolve<ILocalizationService>(), DependencyService.Resolve<SimplePopupPage.Factory>());

        internal async Task ShowAlert_NonSelected(
            IPopupNavigation popupNavigation, ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory)
        {
            // A new popup comes from the factory on each call, with a heading, body and single OK
            // button set from localization keys.
            var popup = popupFactory();
            popup.Heading = localizationService.GetString("SetBIQConfirmation_Missing_Response_Header");
            popup.Body = localizationService.GetString("SetBIQConfirmation_Missing_Response");
            popup.Button = localizationService.GetString("Button_Okay");
            // Completes once the popup is pushed, not when the user dismisses it.
            await popupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// Static because it uses no instance state; it resolves its dependencies and forwards to
        /// the parameterized overload.
        /// </summary>
        internal static Task<bool> ConfirmAssetReplacement(string currentlyInstalledDeviceSerialNumber) =>
            ConfirmAssetReplacement(DependencyService.Resolve<IPopupNavigation>(), DependencyService.Resolve<ILocalizationService>(), DependencyService.Resolve<ConfirmPopupPage.Factory>(), currentlyInstalledDeviceSerialNumber);

        internal static async Task<bool> ConfirmAssetReplacement(IPopupNavigation popupNavigation,
            ILocalizationService localizationService, ConfirmPopupPage.Factory confirmPopupFactory,
            string currentlyInstalledDeviceSerialNumber)
        {
            var popup = confirmPopupFactory();
            popup.Heading = localizationService.GetString(
                "SetAssetId_Popup_ConfirmReplacement_Heading");
            // The current device serial is formatted into the localized body text, so the user
            // sees which device would be replaced.
            popup.Body = localizationService.FormatString(
                "Bogie_Device_Replacement_Body", currentlyInstalledDeviceSerialNumber);
            popup.ConfirmButton = localizationService.GetString(
                "SetUpNetwork_Popup_Discard_Button_Yes");
            popup.CancelButton = localizationService.GetString(
                "SetUpNetwork_Popup_Discard_Button_No");

            await popupNavigation.PushAsync(popup);

            // The result comes from the popup's own task, so the method does not finish until the
            // user presses confirm or cancel.
            return await popup.Task;
        }
        /// <summary>
        /// Resolves the popup dependencies from DependencyService and forwards to the overload
        /// below, as ShowAlert_NonSelected does.
        /// </summary>
        internal Task ShowAlert_UnexpectedError() =>
            ShowAlert_UnexpectedError(
                DependencyService.Resolve<IPopupNavigation>(), DependencyService.Resolve<ILocalizationService>(), DependencyService.Resolve<SimplePopupPage.Factory>());

        internal async Task ShowAlert_UnexpectedError(
            IPopupNavigation popupNavigation, ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory
            )
        {
            var popup = popupFactory();
            popup.Heading = localizationService.GetString("SetAssetId_UnexpectedError_Title");
            popup.Body = localizationService.GetString("SetAssetId_UnexpectedError_Body");
            popup.Button = localizationService.GetString("Button_Okay");

            // As with the missing-choice alert, this finishes after the push, so the caller
            // continues while the popup may still be visible.
            await popupNavigation.PushAsync(popup);
        }
        #endregion popups
    }
}
