/*
 * Drives a page for editing a device's asset name. The constructor loads the device through a
 * resource wrapper and wraps its asset name in an immediately validated input, and each validation
 * change refreshes whether Save can run. On save, an empty name first uninstalls the asset through
 * the assets API. Any other name is checked by the asset ID parser, and a low-confidence result
 * asks the user to confirm before the repository stores the name and Saved is raised. Subclasses
 * can change the validators and the discard behaviour.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.Services.OCR;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Models;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using Xamarin.Forms;

using TextResult = Pelvario.DeviceInstaller.Core.OCR.TextResult;
using Device = Pelvario.DeviceInstaller.Core.Entities.Device;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
   public class ReplaceDeviceViewModel : BaseViewModel
   {
      private readonly ResourceWrapper<Device> _device;
      private string _errorMessage;
      private bool _isBusy;
      private bool _showInformationalMessage;
      /// <summary>
      /// Holds the name as it was at construction and is not updated after a save; it decides
      /// whether clearing the field shows the informational message.
      /// </summary>
      private string _originalAssetName;

      private readonly IDevicesRepository _devicesRepo;
      protected readonly ILocalizationService _localizationService;
      private readonly IAssetIdParser _assetIdParser;
      private readonly IAssetsApiClient _assetsApiClient;
      public delegate ReplaceDeviceViewModel Factory(string serialNumber, string model);


      public event EventHandler<AssetNameUpdatedEventArgs> Saved;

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
      public bool IsBusy
      {
         get => _isBusy;
         private set => SetProperty(ref _isBusy, value);
      }
      public bool ShowInformationalMessage
      {
         get => _showInformationalMessage;
         set => SetProperty(ref _showInformationalMessage, value);
      }

      public ReplaceDeviceViewModel(string serialNumber, string model, IDevicesRepository devicesRepo, IPreferences preferences, ILocalizationService localizationService, IAssetIdParser assetIdParser, ICommandFactory commandFactory, IAssetsApiClient assetsApiClient)
      {
         SerialNumber = serialNumber;
         Model = model;
         _devicesRepo = devicesRepo;
         _localizationService = localizationService;
         _assetIdParser = assetIdParser;
         _assetsApiClient = assetsApiClient;
         // Account and workspace are read once here, so later changes to preferences do not affect
         // this instance.
         AccountId = preferences.SelectedAccountId;
         Workspace = preferences.Workspace;


         // The callback raises PropertyChanged for Device, so bindings refresh when the wrapper's
         // data changes.
         _device = new ResourceWrapper<Device>(
            _devicesRepo.GetDevice(AccountId, Workspace, SerialNumber),
            () => { OnPropertyChanged(nameof(Device)); }
         );
         // GetValidators is virtual and runs during construction, before a derived constructor
         // body. The lambda reads Save only when it is invoked, so Save can be assigned on a later
         // line.
         AssetName = new ImmediatelyValidatedInput<string>(Device.AssetName, () => { Save.UpdateCanExecute(); }, GetValidators().ToArray());

         Save = commandFactory.Create(OnSave);
         Discard = commandFactory.Create(OnDiscard);
         _originalAssetName = Device.AssetName;
         // Removing the handler before adding it keeps exactly one subscription.
         AssetName.PropertyChanged -= AssetName_PropertyChanged;
         AssetName.PropertyChanged += AssetName_PropertyChanged;
      }

      private void AssetName_PropertyChanged(object sender, PropertyChangedEventArgs e)
      {
         if (e.PropertyName.Equals(nameof(AssetName.DesiredValue)))
         {
            // For example, an original "A-100" cleared to "" shows the message, while a name that
            // was empty from the start never does.
            if (string.IsNullOrEmpty(AssetName.DesiredValue) && !string.IsNullOrEmpty(_originalAssetName))
            {
               ShowInformationalMessage = true;
               return;
            }
            ShowInformationalMessage = false;
         } 
      }
        private async Task OnSave(CancellationToken cancellationToken)
        {
         IsBusy = true;
         ErrorMessage = null;
         try
         {
            var desiredValue = AssetName.DesiredValue;

                   // An empty name removes the asset through the API first, then continues to
                   // store the empty name in the repository like any other value.
                   if(desiredValue.Equals(string.Empty))
                   {
                     await _assetsApiClient.UninstallAssetAsync(AccountId, Workspace, Device.AssetId, null);
                   }else{
                    
                    var ocrResults = _assetIdParser.ParseAssetId(
                        new TextResult() { Text = desiredValue }).ToList();
                    // The popup appears when no parse result reaches 0.7 confidence, including
                    // when the parser returns nothing. For example, results scoring 0.5 and 0.65
                    // trigger it, and if the user declines nothing is saved.
                    if (!ocrResults.Any(x => x.Confidence >= 0.7f) &&
                        !await ConfirmNonStandardFormat())
                    {
                        IsBusy = false;
                        return;
                    }
                }

            var repoDevice = _devicesRepo.SetAssetName(AccountId, Workspace, SerialNumber, desiredValue,"","",cancellationToken);
            // Replacing the wrapper's resource updates Device before OnSaved raises the event.
            await _device.SetResource(repoDevice).AsTask();

            OnSaved();
         }
         catch (ApiException apiException)
         {
            // Status 409 gets the "already associated" message; every other API failure gets the
            // generic one.
            ErrorMessage = apiException.StatusCode == 409 ? _localizationService.GetString("SetAssetId_Error_AssetAlreadyAssociated") : _localizationService.GetString("SetAssetId_Error");
            Log.Error(apiException, "Unable to save asset name");
         }
         catch (Exception ex)
         {
            ErrorMessage = _localizationService.GetString("SetAssetId_Error");
            Log.Error(ex, "Unable to save asset name");
         }

         // Reached after success or either catch; the early return above clears IsBusy itself.
         IsBusy = false;
      }

      /// <summary>
      /// Pushes the confirmation popup and returns the user's choice once the popup's task
      /// completes. The popup services are passed in, so it needs no instance.
      /// </summary>
      internal static async Task<bool> ConfirmNonStandardFormat(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory confirmPopupFactory)
      {
         var popup = confirmPopupFactory();
         popup.Heading = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Heading");
         popup.Body = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Body");
         popup.ConfirmButton = localizationService.GetString("SetAssetId_Popup_NonStandardAssetId_Confirm");
         await popupNavigation.PushAsync(popup);
         return await popup.Task;
      }

      /// <summary>
      /// Resolves the popup services from Xamarin's DependencyService at call time.
      /// </summary>
      internal static async Task<bool> ConfirmNonStandardFormat()
        => await ConfirmNonStandardFormat(
            DependencyService.Resolve<IPopupNavigation>(),
            DependencyService.Resolve<ILocalizationService>(),
            DependencyService.Resolve<ConfirmPopupPage.Factory>());

      private Task OnDiscard(CancellationToken cancellationToken)
      {
         OnDiscarded();

         return Task.CompletedTask;
      }

      protected virtual void OnSaved()
      {
         // Confirm runs before CurrentValue is read, so the event carries the value as it stands
         // after confirming.
         AssetName.Confirm();
         Saved?.Invoke(this, AssetNameUpdatedEventArgs.WithAssetName(AssetName.CurrentValue));
      }

      /// <summary>
      /// Discard only calls this hook, so the base class does nothing on discard.
      /// </summary>
      protected virtual void OnDiscarded()
      { }

      protected virtual IEnumerable<IValidator<string>> GetValidators()
      {
         // By default a name must be non-empty; overrides replace this whole sequence.
         yield return Validators.IsNotNullOrEmpty;
      }
   }
}
