/*
 * Lets the user change, clear or replace the asset name linked to one device, found by serial
 * number, through the device repository and the assets API. The constructor reads the account and
 * workspace from preferences, loads the device into a resource wrapper and seeds a validated input
 * with its current asset name. Save chooses a path: an empty name uninstalls, a BogieIQ model
 * hands off through an event, and any other model renames the asset locally or through a JSON
 * Patch. A 409 ApiException leads to a confirmed replacement flow that looks up the named asset
 * and moves it to this device. Popups are built from services resolved from the Xamarin.Forms
 * DependencyService.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Core.OCR;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.Services.OCR;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Models;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Rg.Plugins.Popup.Contracts;
// ReSharper disable ArrangeAccessorOwnerBody
using Serilog;
using Xamarin.Forms;
using Device = Pelvario.DeviceInstaller.Core.Entities.Device;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class SetAssetIdViewModel : BaseViewModel
    {
        /// <summary>
        /// Delegate signature for building the view model from only the runtime serial number and
        /// model; the other constructor parameters must come from whatever implements it.
        /// </summary>
        public delegate SetAssetIdViewModel Factory(string serialNumber, string model);

        /// <summary>
        /// Holds the repository resource for the device; every save path replaces its resource so
        /// the bound Device refreshes.
        /// </summary>
        private readonly ResourceWrapper<Device> _device;
        private bool _scannedBIQAsset;
        private string _errorMessage;
        private bool _isBusy;
        private bool _showInformationalMessage;
        /// <summary>
        /// Asset name at construction time; a non-empty value here is what lets clearing the input
        /// show the informational message.
        /// </summary>
        private string _originalAssetName;
        
        private readonly IDevicesRepository _devicesRepo;
        /// <summary>
        /// Copy of the name from the latest save attempt, kept because the 409 handler and the
        /// wrong-account popup run outside the block that read it.
        /// </summary>
        private string _desiredAssetName;
        protected readonly ILocalizationService _localizationService;
        private readonly IAssetIdParser _assetIdParser;
        private readonly IAssetsApiClient _assetsApiClient;


        public event EventHandler<AssetNameUpdatedEventArgs> Saved;
        public event EventHandler<InstallEventArgs> BIQConfirmationEvent;
        public event EventHandler<InstallEventArgs> ShowInstallSide;

        public string SerialNumber { get; }
        public string Model { get; }
        public Device Device => _device.Data;
        public ValidatedInput<string> AssetName { get; }
        public ICommand Save { get; }
        public ICommand Discard { get; }

        protected int AccountId { get; }
        protected string Workspace { get; }
        public string ErrorMessage
        {
            get => _errorMessage;
            internal set => SetProperty(ref _errorMessage, value);
        }
        public bool IsBusy { get => _isBusy; private set => SetProperty(ref _isBusy, value); }

        public bool ShowInformationalMessage
        {
            get => _showInformationalMessage;
            set => SetProperty(ref _showInformationalMessage, value);
        }
    
        public SetAssetIdViewModel(string serialNumber, string model, IDevicesRepository devicesRepo, IPreferences preferences, ILocalizationService localizationService, IAssetIdParser assetIdParser, ICommandFactory commandFactory, IAssetsApiClient assetsApiClient)
        {
            SerialNumber = serialNumber;
            Model = model;

            _devicesRepo = devicesRepo;
            _localizationService = localizationService;
            _assetIdParser = assetIdParser;

            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            // The dataChanged callback raises PropertyChanged for Device whenever the wrapped data
            // changes, so bindings on Device follow every SetResource call below.
            _device = new ResourceWrapper<Device>(_devicesRepo.GetDevice(AccountId, Workspace, SerialNumber),
                dataChanged: () => OnPropertyChanged(nameof(Device)));

            _assetsApiClient = assetsApiClient;
            // Reads Device.AssetName at once, so the repository must already have device data when
            // GetDevice returns. The validators come from the virtual GetValidators, and a change
            // in validity re-evaluates Save.
            AssetName = new ImmediatelyValidatedInput<string>(Device.AssetName,
                onIsValidChanged: () => Save.UpdateCanExecute(), GetValidators().ToArray());

            Save = commandFactory.Create(OnSave);
            Discard = commandFactory.Create(OnDiscard);

            // Unhooking first keeps the handler from being attached twice to the same input.
            this._originalAssetName = Device.AssetName;
            this.AssetName.PropertyChanged -= AssetName_PropertyChanged;
            this.AssetName.PropertyChanged += AssetName_PropertyChanged;
        }

        /// <summary>
        /// Shows the informational message only when the user empties a name that was set before.
        /// With an original name "A12", clearing the input gives true; with an empty original,
        /// clearing it gives false. Changes to other properties are ignored.
        /// </summary>
        private void AssetName_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            if(e.PropertyName.Equals(nameof(this.AssetName.DesiredValue)))
            {
                if(string.IsNullOrEmpty(this.AssetName.DesiredValue) && !string.IsNullOrEmpty(this._originalAssetName))
                {
                    this.ShowInformationalMessage = true;
                    return;
                }

                this.ShowInformationalMessage = false;
            }
        }

        /// <summary>
        /// Each path either raises Saved, shows a popup or sets ErrorMessage. The success paths
        /// return right after OnSaved without clearing IsBusy. Failure, cancel and fall-through
        /// paths reset it.
        /// </summary>
        private async Task OnSave(CancellationToken cancellationToken)
        {
            IsBusy = true;
            ErrorMessage = null;

            try
            {
                string desiredAsset = AssetName.DesiredValue;
                _desiredAssetName = desiredAsset;
                // The model decides both the uninstall call's serial argument and whether a
                // non-empty name is saved here at all.
                bool isBiqAsset = UnitInfo.Models.IsBogieIQ(Model);

                // A null DesiredValue throws in Equals and lands in the final catch, which shows
                // SetAssetId_Error.
                if (desiredAsset.Equals(string.Empty))
                {
                    // This inner catch takes every exception, ApiException included, so a 409
                    // while clearing never reaches the replacement flow; it only logs and shows
                    // the uninstall popup.
                    try
                    {
                        if (isBiqAsset)
                        {
                            await _assetsApiClient.UninstallAssetAsync(AccountId, Workspace, id: Device.AssetId, serialNumber: SerialNumber);
                        }
                        else
                        {
                            await _assetsApiClient.UninstallAssetAsync(AccountId, Workspace, id: Device.AssetId, serialNumber: null);
                        }

                        // After the remote uninstall succeeds, the local record is cleared by
                        // saving the empty name with two empty strings for the remaining fields.
                        var response = _devicesRepo.SetAssetName(AccountId, Workspace, SerialNumber, desiredAsset, "", "", cancellationToken);
                        await _device.SetResource(response).AsTask();

                        OnSaved();
                        return;
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "An unexpected error occurred uninstalling the device");
                        IsBusy = false;
                        await Alert_UnableToUninstall();
                        return;
                    }
                }
                else
                {
                    // The parser scores the typed text. If no result reaches 0.7 the user must
                    // confirm the format: scores of 0.4 and 0.65 prompt, one score of 0.7 passes,
                    // and an empty result list also prompts.
                    var parsedResults = _assetIdParser.ParseAssetId(new TextResult { Text = desiredAsset }).ToList();
                
                    if (!parsedResults.Any(x => x.Confidence >= 0.7f))
                    {
                        if (!await ConfirmNonStandardFormat())
                        {
                            IsBusy = false;
                            return;
                        }
                    }

                    // A BogieIQ asset is not saved here; the name goes to BIQConfirmationEvent
                    // subscribers and the method ends without raising Saved.
                    if (isBiqAsset)
                    {
                        if (ShowInstallSide == null)
                        {
                            _scannedBIQAsset = true;
                        }
                        BIQConfirmationEvent?.Invoke(this, new InstallEventArgs{ AssetName = _desiredAssetName });
                        IsBusy = false;
                        return;
                    }
                    else
                    {
                        IResource<Device> response = null;
                        // With an AssetId of 0 the name goes through the repository's
                        // SetAssetName; otherwise the existing asset record is renamed on the
                        // server with a replace of /assetName.
                        if (Device.AssetId == 0)
                        {
                            response = _devicesRepo.SetAssetName(AccountId, Workspace, SerialNumber, desiredAsset, "", "", cancellationToken);
                            Device.NeedsUIRefresh = true;
                        }
                        else
                        {
                            var operation = new Microsoft.AspNetCore.JsonPatch.Operations.Operation
                            {
                                op = "replace",
                                path = "/assetName",
                                value = desiredAsset
                            };

                            // A 409 status from this call leads to the replacement flow in the
                            // ApiException handler below.
                            var result = await _assetsApiClient.PatchAssetAsync(AccountId, Workspace, Device.AssetId,
                                new System.Collections.Generic.List<Microsoft.AspNetCore.JsonPatch.Operations.Operation>() { operation });

                            Device.NeedsUIRefresh = true;

                            // Stores the asset the server returned against this device's serial
                            // number, and the result becomes the device's new resource.
                            response = _devicesRepo.SetAsset(result, Device.SerialNumber);
                        }

                        await _device.SetResource(response).AsTask();

                        // Saved is raised only after the resource is replaced and a fixed
                        // one-second pause has passed.
                        await Task.Delay(1000);

                        OnSaved();
                        return;
                    }

                }
            }
            catch (ApiException ex)
            {
                // A 409 from the rename or patch calls goes to the replacement flow. Any other
                // ApiException status shows the generic localized error.
                if (ex.StatusCode == 409)
                {
                    Log.Information(ex.Message);
                    Log.Information("Show confirm replacement dialog");

                    // If the user declines, the method ends with no error message and IsBusy
                    // cleared.
                    if (!await ConfirmAssetReplacement())
                    {
                        IsBusy = false;
                        return;
                    }

                    try
                    {
                        // Searches the account for the desired name and uses only the first item
                        // returned; the ?? "" turns a null name into an empty search text.
                        var assets = await _assetsApiClient.AssetsAsync(AccountId, Workspace, _desiredAssetName ?? "", null, null, null);
                        Log.Information("Searching for Asset " + _desiredAssetName);

                        if (assets != null && assets.Items.Count > 0)
                        {
                            int? newAssetId = assets.Items.First().AssetId;
                            AssetDto existingAsset = assets.Items.First();
                            AssetDto replacedAsset = null;

                            if (newAssetId.HasValue)
                            {
                                // Loads the local device record for the found asset id; its data,
                                // if any, is cleared after the asset moves to this device.
                                IResource<Device> previousDeviceResource = _devicesRepo.GetDevice(newAssetId.Value);
                                var previousDevice = new ResourceWrapper<Device>(previousDeviceResource);

                                // A device already linked to an asset keeps its own asset id: the
                                // found asset is uninstalled, and this device's asset is then
                                // patched to take the found asset's name.
                                if (Device.AssetId != 0)
                                {
                                    Log.Information("The device is already associated with an Asset. Uninstalling....");
                                    if (newAssetId.Value != 0)
                                    {
                                        await _assetsApiClient.UninstallAssetAsync(AccountId, Workspace, newAssetId.Value, null);
                                        Log.Information(Device.AssetName + " should be uninstalled");
                                    }

                                    // Waits 1.5 seconds between the uninstall and the patch.
                                    await Task.Delay(1500);

                                    Log.Information("Performing PATCH request to install update Asset");
                                    var operation = new Microsoft.AspNetCore.JsonPatch.Operations.Operation
                                    {
                                        op = "replace",
                                        path = "/assetName",
                                        value = existingAsset.AssetName
                                    };

                                    var patchedAsset = await _assetsApiClient.PatchAssetAsync(AccountId, Workspace, Device.AssetId,
                                        new System.Collections.Generic.List<Microsoft.AspNetCore.JsonPatch.Operations.Operation>() { operation });

                                    var updatedResponse = _devicesRepo.SetAsset(patchedAsset, Device.SerialNumber);
                                    _device.Data.NeedsUIRefresh = true;
                                    await _device.SetResource(updatedResponse).AsTask();

                                    // Clearing the other device's record is best-effort: its
                                    // failure is only logged, and the save still finishes with
                                    // OnSaved.
                                    if (previousDeviceResource.Data != null)
                                    {
                                        try
                                        {
                                            // An AssetDto with id 0 and a null name marks the
                                            // other device's local record as unlinked.
                                            var clearedResponse = _devicesRepo.SetAsset(new AssetDto { AssetId = 0, AssetName = null }, previousDevice.Data.SerialNumber, needsUiRefresh: true);
                                            previousDeviceResource.Data.NeedsUIRefresh = true;
                                            await previousDevice.SetResource(clearedResponse).AsTask();
                                        }
                                        catch (Exception previousDeviceError)
                                        {
                                            Log.Error(previousDeviceError, "Error updating previous device");
                                        }
                                    }

                                    OnSaved();
                                    return;
                                }

                                // A device with no linked asset is attached to the found asset
                                // with ReplaceDeviceAsync, by asset id and this device's serial
                                // number.
                                Log.Information("Replacing asset via PUT");
                                replacedAsset = await _assetsApiClient.ReplaceDeviceAsync(AccountId, Workspace, newAssetId.Value, Device.SerialNumber, null, null);
                                _devicesRepo.SetAsset(replacedAsset, Device.SerialNumber);

                                // A null result from the replace call skips the local update and
                                // falls through to the generic error.
                                if (replacedAsset != null)
                                {
                                    var replacedResponse = _devicesRepo.SetAsset(replacedAsset, Device.SerialNumber, cancellationToken, false);
                                    await _device.SetResource(replacedResponse).AsTask();

                                    if (previousDeviceResource.Data != null)
                                    {
                                        try
                                        {
                                            var clearedResponse = _devicesRepo.SetAsset(new AssetDto { AssetId = 0, AssetName = null }, previousDevice.Data.SerialNumber, needsUiRefresh: true);
                                            previousDeviceResource.Data.NeedsUIRefresh = true;
                                            await previousDevice.SetResource(clearedResponse).AsTask();
                                        }
                                        catch (Exception previousDeviceError)
                                        {
                                            Log.Error(previousDeviceError, "Error updating previous device");
                                        }
                                    }

                                    OnSaved();
                                    return;
                                }

                                // Reached only when ReplaceDeviceAsync returned null.
                                ErrorMessage = _localizationService.GetString("SetAssetId_Error");
                                Log.Error(ex, "Replace device failed");
                            }
                            else
                            {
                                ErrorMessage = _localizationService.GetString("SetAssetId_Error");
                                Log.Error(ex, "Unable to get new Asset id");
                            }
                        }
                        else
                        {
                            // An empty search result shows a popup naming the asset and serial
                            // number instead of setting ErrorMessage.
                            await AlertAssetNotInAccount();
                        }
                    }
                    catch (Exception replaceError)
                    {
                        // Any failure inside the replacement flow, including ApiExceptions from
                        // its own calls, ends here with the generic message.
                        ErrorMessage = _localizationService.GetString("SetAssetId_Error");
                        Log.Error(replaceError, "An error occurred saving asset");
                    }
                }
                else
                {
                    ErrorMessage = _localizationService.GetString("SetAssetId_Error");
                    Log.Error(ex, "Unable to save asset name");
                }
            }
            catch (Exception e)
            {
                // Catches everything not handled above, including a null DesiredValue and parser
                // or popup failures.
                ErrorMessage = _localizationService.GetString("SetAssetId_Error");
                Log.Error(e, "Unable to save asset name");
            }

            IsBusy = false;
        }

        private async Task OnDiscard(CancellationToken cancellationToken)
        {
            OnDiscarded();
        }

        protected virtual void OnSaved()
        {
            // Confirm runs before CurrentValue is read, so Saved carries the value as it stands
            // after confirmation.
            AssetName.Confirm();

            Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(AssetName.CurrentValue));
        }

        /// <summary>
        /// Overridable hook; the Discard command only calls this, so the base class leaves
        /// discarding to subclasses.
        /// </summary>
        protected virtual void OnDiscarded()
        {
            // Do nothing
        }

        /// <summary>
        /// Called from the base constructor, so an override runs before a subclass constructor body
        /// and cannot rely on fields that body sets.
        /// </summary>
        protected virtual IEnumerable<IValidator<string>> GetValidators()
        {
            yield return Validators.IsNotNullOrEmpty;
        }

        /// <summary>
        /// Resolves its services from the DependencyService rather than the constructor, and passes
        /// the name from the latest save attempt with this device's serial number.
        /// </summary>
        internal Task AlertAssetNotInAccount()
        {
            IPopupNavigation popupNavigation = Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>();
            ILocalizationService localizationService = Xamarin.Forms.DependencyService.Resolve<ILocalizationService>();
            SimplePopupPage.Factory simplePopupFactory = Xamarin.Forms.DependencyService.Resolve<SimplePopupPage.Factory>();
            return Alert_AssetNotInAccount(popupNavigation, localizationService, simplePopupFactory, _desiredAssetName, Device.SerialNumber);
        }

        /// <summary>
        /// The heading is formatted with the asset name and the body with the asset name and serial
        /// number. The task completes after the popup is pushed, not when it is dismissed.
        /// </summary>
        internal async Task Alert_AssetNotInAccount(IPopupNavigation popupNavigation, ILocalizationService localizationService, SimplePopupPage.Factory simplePopupFactory, string desiredAsset, string serialNumber)
        {
            SimplePopupPage simplePopupPage = simplePopupFactory();

            simplePopupPage.Heading = localizationService.FormatString("SetAssedId_AssetWrongAccount_Title", desiredAsset);
            simplePopupPage.Body = localizationService.FormatString("SetAssedId_AssetWrongAccount_Body", desiredAsset, serialNumber);
            simplePopupPage.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(simplePopupPage);
        }

        /// <summary>
        /// Returns the popup's own Task result, so the caller waits until the user answers; true
        /// means the non-standard name should be kept.
        /// </summary>
        internal static async Task<bool> ConfirmNonStandardFormat(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory confirmPopupFactory)
        {
            ConfirmPopupPage popup = confirmPopupFactory();

            popup.Heading = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Heading");
            popup.Body = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Body");
            popup.ConfirmButton = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Confirm");

            await popupNavigation.PushAsync(popup);

            return await popup.Task;
        }

        /// <summary>
        /// Parameterless overload used by OnSave; the static overload with explicit services lets
        /// callers supply their own.
        /// </summary>
        internal static Task<bool> ConfirmNonStandardFormat()
            => ConfirmNonStandardFormat(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<ConfirmPopupPage.Factory>());

        /// <summary>
        /// The yes and no buttons reuse the SetUpNetwork discard button strings; a true result lets
        /// the replacement flow continue.
        /// </summary>
        internal static async Task<bool> ConfirmAssetReplacement(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory confirmPopupFactory)
        {
            ConfirmPopupPage popup = confirmPopupFactory();

            popup.Heading = localizationService.GetString("SetAssetId_Popup_ConfirmReplacement_Heading");
            popup.Body = localizationService.GetString("SetAssetId_Popup_ConfirmReplacement_Body");
            popup.ConfirmButton = localizationService.GetString("SetUpNetwork_Popup_Discard_Button_Yes");
            popup.CancelButton = localizationService.GetString("SetUpNetwork_Popup_Discard_Button_No");

            await popupNavigation.PushAsync(popup);

            return await popup.Task;
        }

        internal static Task<bool> ConfirmAssetReplacement()
            => ConfirmAssetReplacement(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<ConfirmPopupPage.Factory>());


        /// <summary>
        /// Shown when clearing the name fails, either in the remote uninstall or in the local
        /// update. The task completes after the push, without waiting for the user.
        /// </summary>
        internal static async Task Alert_UnableToUninstall(IPopupNavigation popupNavigation, ILocalizationService localizationService, SimplePopupPage.Factory simplePopupFactory)
        {
            SimplePopupPage simplePopupPage = simplePopupFactory();

            simplePopupPage.Heading = localizationService.GetString("SetAssetId_UnableToUninstall_Title");
            simplePopupPage.Body = localizationService.GetString("SetAssetId_UnableToUninstall_Body");
            simplePopupPage.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(simplePopupPage);
        }

        /// <summary>
        /// Parameterless overload that resolves the popup navigation, localization service and
        /// popup factory from the DependencyService.
        /// </summary>
        internal static Task Alert_UnableToUninstall()
            => Alert_UnableToUninstall(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<SimplePopupPage.Factory>());
    }
}
