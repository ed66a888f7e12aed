/*
 * Lets the installer pick a mounting location for a device on a given bogie side, then installs it
 * on the named asset, offering replacement when the asset already has a device. The constructor
 * sets the side-specific text and image, captures account and workspace from preferences, loads
 * the device and fills the picker. SetLocationCommand runs OnLocationSaved, which calls
 * DeviceInstallerHelper.InstallAsset and, on DeviceAlreadyInstalledException, looks the asset up,
 * asks for confirmation and calls ReplaceAsset. Results are reported through Saved: asset-name
 * args on success, null args after an error popup.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Resources;
using Pelvario.DeviceInstaller.UI.Services;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class SetBogieIDViewModel : BaseViewModel
    {
        /// <summary>
        /// Sent as the location to InstallAsset and ReplaceAsset. It changes only through the
        /// SelectedLocation setter, not through LocationSelectedIndex.
        /// </summary>
        private string _selectedLocation = "";
        private ILocalizationService _localizationService;

        private string _bodyText;
        public string BodyText
        {
            get => _bodyText;
            set => SetProperty(ref _bodyText, value);
        }

        private ImageSource _bogieImageSoruce;
        public ImageSource BogieImageSoruce
        {
            get => _bogieImageSoruce;
            set => SetProperty(ref _bogieImageSoruce, value);
        }

        private List<String> _characters;
        public List<String> Characters
        {
            get => _characters;
            set => SetProperty(ref _characters, value);
        }

        private int _locationSelectedIndex;
        public int LocationSelectedIndex
        {
            get => _locationSelectedIndex;
            set => SetProperty(ref _locationSelectedIndex, value);
        }

        public string SelectedLocation
        {
            get => _selectedLocation;
            set => SetProperty(ref _selectedLocation, value);
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Copied from preferences once in the constructor, so later changes to the selected
        /// account or workspace do not reach this instance.
        /// </summary>
        protected int AccountId { get; }
        protected string Workspace { get; }

        private IDevicesApiClient _devicesApiClient;
        private IDevicesRepository _devicesRepo;
        private IAssetsApiClient _assetsApiClient;

        private string _selectedSide;

        private string _serialNumber;
        private string _assetName;
        /// <summary>
        /// Holds the device fetched for this serial number; its change callback raises Device.
        /// </summary>
        private readonly ResourceWrapper<Core.Entities.Device> _device;
        private CancellationTokenSource _cancellationTokenSource;
        private CancellationToken _cancellationToken;

        public delegate SetBogieIDViewModel Factory(string selectedSide, string serialNumber, string assetName);

        private SimplePopupPage.Factory _popupFactory;
        private IPopupNavigation _popupNavigation;
        private DeviceInstallerHelper _deviceInstallerHelper;

        public SetBogieIDViewModel
        (
            ILocalizationService localizationService,
            IPreferences preferences,
            IToast.Factory toastFactory,
            IPopupNavigation popupNavigation,
            IDevicesRepository devicesRepo,
            DeviceInstallerHelper.Factory deviceInstallHelperFactory,
            IAssetsApiClient assetsApiClient,
            string selectedSide,
            string serialNumber,
            string assetName
        )
        {
            // Only an exact match with SelectedSide.Left picks the left body text and the left
            // image below; any other side string gets the right-hand variants.
            BodyText = selectedSide == SelectedSide.Left ?
                localizationService.FormatString("SetBogieID_Body_Left", serialNumber) :
                localizationService.FormatString("SetBogieID_Body_Right", serialNumber);

            _localizationService = localizationService;

            _popupNavigation = popupNavigation;
            _serialNumber = serialNumber;
            _assetName = assetName;
            _selectedSide = selectedSide;
            _devicesRepo = devicesRepo;
            _assetsApiClient = assetsApiClient;

            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            _device = new ResourceWrapper<Core.Entities.Device>(
                _devicesRepo.GetDevice(AccountId, Workspace, _serialNumber),
                () => OnPropertyChanged(nameof(Device))
              );

            // A new helper is created for each view model through its factory.
            _deviceInstallerHelper = deviceInstallHelperFactory();

            BogieImageSoruce = selectedSide == SelectedSide.Left
                 ? ImageSource.FromFile("bogie_config_left_v2.png")
                 : ImageSource.FromFile("bogie_config_right_v2.png");

            GeneratePickerData();

            SetLocationCommand = new Command(OnLocationSaved);

            _cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = _cancellationTokenSource.Token;
        }

        /// <summary>
        /// Builds the picker list with a localized placeholder at index 0 and the letters A to F at
        /// indexes 1 to 6. The selection is reset to the placeholder, which OnLocationSaved treats
        /// as no choice.
        /// </summary>
        private void GeneratePickerData()
        {
            var characters = new List<String>();
            characters.Add(_localizationService.GetString("SetBogieId_Set_Location"));

            for (var c = 'A'; c <= 'F'; c++)
            {
                characters.Add(c.ToString());
            }
            Characters = characters;

            LocationSelectedIndex = 0;
        }

        private async void OnLocationSaved()
        {
            // Index 0 is the placeholder entry, so saving is refused with a popup until a letter
            // is chosen.
            if (_locationSelectedIndex == 0)
            {
                Log.Information("Cannot continue without selecting a location");
                await ShowAlert_NoLocation();
                return;
            }

            try
            {
                // The returned flag is only logged; Saved is then raised with the asset name.
                var isSuccess = await _deviceInstallerHelper.InstallAsset(AccountId, Workspace, _serialNumber, _assetName, _selectedLocation, _selectedSide.ToString());
                Log.Information($"Save was successful? {isSuccess}");
                Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(_assetName));
            }
            catch (DeviceAlreadyInstalledException e)
            {
                // The asset already has a device, so it is looked up by name to get its id and the
                // current serial for the confirmation text.
                var currentlyInstalledDeviceSerialNumber = "";
                var items = await _assetsApiClient.AssetsAsync(AccountId, Workspace, _assetName ?? "");
                
				var assetId = 0;
                // Only the first returned item is used.
                if (items != null && items.Items.Count > 0)
                {
					var transport = items.Items.First();
                    var deviceSerial = transport.DeviceSerial;
                    assetId = transport.AssetId.Value;
                    var strings = deviceSerial?.Split(',');
                    // DeviceSerial may hold several serials separated by commas, and the last one
                    // is shown: "A1,B2" gives "B2". Without a comma, the whole string is used. A
                    // null DeviceSerial leaves the result null.
                    currentlyInstalledDeviceSerialNumber = strings?.Count() > 0 ? strings.Last() : deviceSerial;
                }

                // The id stays 0 when the lookup returned no items. Replacement cannot go on, so
                // an error popup is shown and Saved is raised with null args.
                if (assetId == 0)
                {
                    Log.Error("Unable to find the asset id for Replace");
                    await ShowAlert_UnexpectedError();
                    Saved?.Invoke(this, null);
                    return;
                }

                // If the user declines, Saved is not raised.
                if (await ConfirmAssetReplacement(currentlyInstalledDeviceSerialNumber))
                {
                    // IsBusy brackets the replace call and the handling of its result.
                    IsBusy = true;
                    if (await _deviceInstallerHelper.ReplaceAsset(AccountId, Workspace, _serialNumber, assetId, _assetName, _selectedLocation, _selectedSide.ToString()))
                    {
                        Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(_assetName));
                    }
                    else
                    {
                        Log.Error("Unable to perform device replace");
                        await ShowAlert_UnexpectedError();
                        Saved?.Invoke(this, null);
                    }
                    IsBusy = false;
                }
                return;
            }
            catch (UnexpectedInstallException e)
            {
                // Unexpected install failures show the generic error popup and report through
                // Saved with null args.
                await ShowAlert_UnexpectedError();
                Saved?.Invoke(this, null);
                return;
            }
        }

        public ICommand SetLocationCommand
        {
            get; set;
        }

        public Core.Entities.Device Device => _device.Data;

        public event EventHandler Saved;

        /// <summary>
        /// Parameterless overloads resolve the popup services from DependencyService and delegate
        /// to the overload that takes them explicitly.
        /// </summary>
        internal Task ShowAlert_NoLocation()
        {
            return ShowAlert_NoLocation(
                Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
                Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
                Xamarin.Forms.DependencyService.Resolve<SimplePopupPage.Factory>()
            );
        }

        internal async Task ShowAlert_NoLocation(
                IPopupNavigation popupNavigation,
                ILocalizationService localizationService,
                SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("SetBogieId_Missing_Location_Header");
            popup.Body = localizationService.GetString("SetBogieId_Missing_Location");
            popup.Button = localizationService.GetString("Button_Okay");

            // Only the push is awaited; no user answer is read from this popup.
            await popupNavigation.PushAsync(popup);
        }


        /// <summary>
        /// Static, so it needs no instance; it resolves its services the same way as the other
        /// parameterless overloads.
        /// </summary>
        internal static Task<bool> ConfirmAssetReplacement(
            string currentlyInstalledDeviceSerialNumber
        )
        {
            return ConfirmAssetReplacement(
                Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
                Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
                Xamarin.Forms.DependencyService.Resolve<ConfirmPopupPage.Factory>(),
                currentlyInstalledDeviceSerialNumber
            );
        }
        internal static async Task<bool> ConfirmAssetReplacement(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            ConfirmPopupPage.Factory confirmPopupFactory,
            string currentlyInstalledDeviceSerialNumber
        )
        {
            // The body includes the serial currently installed on the asset.
            var popup = confirmPopupFactory();

            popup.Heading = localizationService.GetString("SetAssetId_Popup_ConfirmReplacement_Heading");
            popup.Body = localizationService.FormatString("Bogie_Device_Replacement_Body", currentlyInstalledDeviceSerialNumber);
            popup.ConfirmButton = localizationService.GetString("SetUpNetwork_Popup_Discard_Button_Yes");
            popup.CancelButton = localizationService.GetString("SetUpNetwork_Popup_Discard_Button_No");

            await popupNavigation.PushAsync(popup);
            // The result is whatever popup.Task completes with; OnLocationSaved replaces the
            // device only on true.
            return await popup.Task;
        }

        internal Task ShowAlert_UnexpectedError()
        {
            return ShowAlert_UnexpectedError(
                Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
                Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
                Xamarin.Forms.DependencyService.Resolve<SimplePopupPage.Factory>()
            );
        }

        /// <summary>
        /// Shared error popup for the lookup, replace and unexpected-install failures in
        /// OnLocationSaved.
        /// </summary>
        internal async Task ShowAlert_UnexpectedError(
                IPopupNavigation popupNavigation,
                ILocalizationService localizationService,
                SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("SetAssetId_UnexpectedError_Title");
            popup.Body = localizationService.GetString("SetAssetId_UnexpectedError_Body");
            popup.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(popup);
        }
    }
}
