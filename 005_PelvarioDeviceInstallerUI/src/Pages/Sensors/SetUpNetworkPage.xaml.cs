/*
 * Drives the network set-up workflow as a carousel of steps, one per workflow state, each wired to
 * a command on SetUpNetworkViewModel. The constructor builds the steps from the network
 * composition and shows them in the carousel. It then sets the view model as binding context,
 * which the base page copies onto every step so their bindings resolve. When the view model's
 * State changes, the carousel moves to the step keyed by that state, and Completed and Canceled
 * close the page. Back or cancel asks for confirmation unless the network is already validated.
 */
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using SyveVik.Devices.ESeries.Enumerations.Default;
using Microsoft.Extensions.DependencyInjection;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelvario.DeviceInstaller.Core.Enumerations;
using Pelvario.DeviceInstaller.UI.Models.Configuration;
using Pelvario.DeviceInstaller.UI.Pages.Helppages;
using Pelvario.DeviceInstaller.UI.ViewModels.Network;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
  public class SetUpNetworkPage : SensorWorkflowPage
  {
    public delegate SetUpNetworkPage Factory(string deviceSerialNumber, NetworkComposition networkComposition);

    public SetUpNetworkViewModel ViewModel { get; }
    /// <summary>
    /// Keyed by the workflow state in which each step is current; the values fill the carousel and
    /// the keys find the step for a new state.
    /// </summary>
    public IDictionary<SetUpNetworkWorkflowState, BaseWorkflowStep> Steps { get; }
    
    public SetUpNetworkPage(ILocalizationService localizationService, IPopupNavigation popupNavigation, ICommandFactory commandFactory, SetUpNetworkViewModel.Factory viewModelFactory, string deviceSerialNumber, NetworkComposition networkComposition) :
      base(localizationService, popupNavigation, commandFactory)
    {
      Title = localizationService.GetString("SetUpNetwork_Title");

      Steps = CreateSteps(networkComposition, localizationService);

      // ItemsSource is set before BindingContext so the base page's OnBindingContextChanged
      // reaches every step.
      Carousel.ItemsSource = Steps.Values;
      BindingContext = ViewModel = viewModelFactory(deviceSerialNumber);

      // State changes move the carousel; Completed and Canceled go to the base handlers that close
      // the page.
      ViewModel.PropertyChanged += ViewModel_PropertyChanged;
      ViewModel.Completed += ViewModel_Completed;
      ViewModel.Canceled += ViewModel_Canceled;
    }

    protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
    {
      confirmPopupPage = new ConfirmPopupPage(PopupNavigation)
      {
        Heading = LocalizationService.GetString("SetUpNetwork_Popup_Discard_Heading"),
        Body = LocalizationService.GetString("SetUpNetwork_Popup_Discard_Body"),
        CancelButton = LocalizationService.GetString("SetUpNetwork_Popup_Discard_Button_No"),
        ConfirmButton = LocalizationService.GetString("SetUpNetwork_Popup_Discard_Button_Yes")
      };

      // The popup is always built but only shown while the workflow has not reached Validated;
      // after validation, cancelling runs without asking.
      return ViewModel.State != SetUpNetworkWorkflowState.Validated;
    }

    protected override void OnCancelConfirmed()
    {
      // Cancellation goes through the view model's Cancel command rather than closing the page
      // directly.
      ViewModel.Cancel.Execute(this);
    }

    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
      // States with no step of their own are ignored, and the carousel stays on its current item.
      if (e.PropertyName == nameof(ViewModel.State) &&
        Steps.TryGetValue(ViewModel.State, out var step))
      {
        Carousel.CurrentItem = step;
      }
    }

    /// <summary>
    /// Chains the keys. With sensors A and B the map is Start to configure device, ConfiguredDevice
    /// to A, ConfiguredSensor(A) to B, ConfiguredSensor(B) to validate, and Validated to complete,
    /// five steps in all. With no sensors the validate step is keyed by ConfiguredDevice, giving
    /// three.
    /// </summary>
    internal static IDictionary<SetUpNetworkWorkflowState, BaseWorkflowStep> CreateSteps(NetworkComposition networkComposition, ILocalizationService localizationService)
    {
      var result = new Dictionary<SetUpNetworkWorkflowState, BaseWorkflowStep>();

      var step = new ImageWorkflowStep
      {
        Heading = localizationService.GetString("SetUpNetwork_Heading_ConfigureDevice"),
        Body = localizationService.GetString("SetUpNetwork_Body_ConfigureDevice"),
        PrimaryButtonText = localizationService.GetString("SetUpNetwork_Button_ConfigureDevice"),
        ImageSource = "nfc_e5"
      };
      // Bindings name view-model members and resolve once the page's binding context reaches the
      // step; the command parameter is a fixed value, not a binding.
      step.SetBinding(ImageWorkflowStep.CommandProperty, nameof(SetUpNetworkViewModel.ConfigureDevice));
      step.SetValue(ImageWorkflowStep.CommandParameterProperty, networkComposition);
      step.SetBinding(ImageWorkflowStep.ShowProgressProperty, nameof(SetUpNetworkViewModel.IsBusy));
      step.SetBinding(ImageWorkflowStep.ProgressProperty, nameof(SetUpNetworkViewModel.CurrentStepProgress));
      step.SetBinding(ImageWorkflowStep.StatusProperty, nameof(SetUpNetworkViewModel.CurrentStepStatus));
      result[SetUpNetworkWorkflowState.Start] = step;

      // Key for the next step added; each sensor step becomes current once the item before it is
      // done.
      var state = SetUpNetworkWorkflowState.ConfiguredDevice;
      foreach (var sensor in networkComposition.Sensors)
      {
        var configureSensorStep = new ResultAndImageWorkflowStep
        {
          Heading = localizationService.GetString($"AddSensor_Heading_ConfigureSensor_{sensor.Model}") ?? localizationService.GetString("SetUpNetwork_Heading_ConfigureSensor"), Body = localizationService.GetString($"SetUpNetwork_Body_ConfigureSensor_{sensor.Model}") ?? localizationService.GetString("SetUpNetwork_Body_ConfigureSensor"),
          PrimaryButtonText = localizationService.GetString("SetUpNetwork_Button_ConfigureSensor"),
          Result = sensor.SerialNumber, ImageSource = $"nfc_{sensor.Model}", ShowProgress = true
        };
        configureSensorStep.SetBinding(ResultAndImageWorkflowStep.CommandProperty, nameof(SetUpNetworkViewModel.ConfigureSensor));
        // Each sensor step passes its own sensor to ConfigureSensor.
        configureSensorStep.SetValue(ResultAndImageWorkflowStep.CommandParameterProperty, sensor);
        configureSensorStep.SetBinding(ResultAndImageWorkflowStep.ShowProgressProperty, nameof(SetUpNetworkViewModel.IsBusy));
        configureSensorStep.SetBinding(ResultAndImageWorkflowStep.ProgressProperty, nameof(SetUpNetworkViewModel.CurrentStepProgress));
        configureSensorStep.SetBinding(ResultAndImageWorkflowStep.StatusProperty, nameof(SetUpNetworkViewModel.CurrentStepStatus));

        // Indexer assignment replaces any step already stored under an equal key instead of
        // throwing.
        result[state] = configureSensorStep;
        state = SetUpNetworkWorkflowState.ConfiguredSensor(sensor);
      }

      var validateStep = new ImageWorkflowStep
      {
        Heading = localizationService.GetString("SetUpNetwork_Heading_Validate"),
        Body = localizationService.GetString("SetUpNetwork_Body_Validate"),
        PrimaryButtonText = localizationService.GetString("SetUpNetwork_Button_Validate"),
        ImageSource = "nfc_e5",
        ShowProgress = true
      };
      validateStep.SetBinding(ImageWorkflowStep.CommandProperty, nameof(SetUpNetworkViewModel.Validate));
      validateStep.SetValue(ImageWorkflowStep.CommandParameterProperty, networkComposition);
      validateStep.SetBinding(ImageWorkflowStep.ShowProgressProperty, nameof(SetUpNetworkViewModel.IsBusy));
      validateStep.SetBinding(ImageWorkflowStep.ProgressProperty, nameof(SetUpNetworkViewModel.CurrentStepProgress));
      validateStep.SetBinding(ImageWorkflowStep.StatusProperty, nameof(SetUpNetworkViewModel.CurrentStepStatus));
      // state now reflects the last sensor, or ConfiguredDevice when the composition has no
      // sensors.
      result[state] = validateStep;

      var completeStep = new ImageWorkflowStep
      {
        Heading = localizationService.GetString("SetUpNetwork_Heading_Complete"),
        Body = localizationService.GetString("SetUpNetwork_Body_Complete"),
        PrimaryButtonText = localizationService.GetString("SetUpNetwork_Button_Complete"),
        ImageSource = "nfc_success"
      };
      // Complete receives no command parameter and binds no progress or status.
      completeStep.SetBinding(ImageWorkflowStep.CommandProperty, nameof(SetUpNetworkViewModel.Complete));
      result[SetUpNetworkWorkflowState.Validated] = completeStep;

      return result;
    }
  }
}
