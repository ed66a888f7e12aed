/*
 * Runs a three-step workflow that removes a sensor from a device's network: finding the sensor,
 * configuring the device, then deactivating the sensor. Each workflow state maps to a carousel
 * step, and a State change on the view model moves the carousel to that step. Cancelling asks for
 * confirmation only before the ConfiguredDevice state. On completion the page unwinds navigation
 * itself and refreshes the device detail view model left on top. Cancel events go to the base
 * class handler, which this class does not override.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using Rg.Plugins.Popup.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Xamarin.Forms;
using Pelvario.DeviceInstaller.UI.Pages.Base;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
    public class RemoveSensorFromNetworkPage : SensorWorkflowPage
    {
        /// <summary>
        /// Only the device and sensor serial numbers are passed here. The services are supplied
        /// separately.
        /// </summary>
        public delegate RemoveSensorFromNetworkPage Factory(string deviceSerialNumber, string sensorSerialNumber);

        // Instance members
        private readonly INavigation _navigation;

        public RemoveSensorFromNetworkViewModel ViewModel { get; }

        /// <summary>
        /// Keyed by workflow state. Its values are the carousel items, and
        /// ViewModel_PropertyChanged looks up the current state in it.
        /// </summary>
        public IDictionary<RemoveSensorWorkflowState, BaseWorkflowStep> Steps { get; }

        // Constructors
        public RemoveSensorFromNetworkPage(
            ILocalizationService localizationService,
            IPopupNavigation popupNavigation,
            ICommandFactory commandFactory,
            INavigation navigation,
            RemoveSensorFromNetworkViewModel.Factory viewModelFactory,
            string deviceSerialNumber,
            string sensorSerialNumber)
            : base(localizationService, popupNavigation, commandFactory)
        {
            // Used only by ViewModel_Completed to pop pages once removal finishes.
            _navigation = navigation;

            Title = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Title));
            // No serial number is passed because the headings and bodies that vary are bound to
            // the view model rather than formatted here.
            Steps = CreateSteps(localizationService);

            Carousel.ItemsSource = Steps.Values;
            // ViewModel is set before the handlers below are attached, because every handler
            // dereferences it.
            BindingContext = ViewModel = viewModelFactory(deviceSerialNumber, sensorSerialNumber);

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.Completed += ViewModel_Completed;
            ViewModel.Canceled += ViewModel_Canceled;
        }

        // Instance methods
        protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
        {
            confirmPopupPage = new ConfirmPopupPage(PopupNavigation)
            {
                Heading = LocalizationService.GetString(nameof(Values.Strings.RemoveSensor_Popup_Discard_Heading)),
                Body = LocalizationService.GetString(nameof(Values.Strings.RemoveSensor_Popup_Discard_Body)),
                CancelButton = LocalizationService.GetString(nameof(Values.Strings.RemoveSensor_Popup_Discard_Button_No)),
                ConfirmButton = LocalizationService.GetString(nameof(Values.Strings.RemoveSensor_Popup_Discard_Button_Yes)),
            };

            // This relies on the enum's numeric order. States valued below ConfiguredDevice ask
            // for confirmation, while ConfiguredDevice and any higher state cancel without asking.
            return ViewModel.State < RemoveSensorWorkflowState.ConfiguredDevice;
        }

        protected override void OnCancelConfirmed()
        {
            ViewModel.Cancel.Execute(this);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A state with no step, such as one past ConfiguredDevice, leaves the carousel where
            // it is.
            if (e.PropertyName == nameof(ViewModel.State) && Steps.TryGetValue(ViewModel.State, out var step))
            {
                Carousel.CurrentItem = step;
            }
        }

        /// <summary>
        /// Unlike the read page, this handler does not call the base completion handler and does
        /// all navigation itself. It is async void because it is an event handler.
        /// </summary>
        protected override async void ViewModel_Completed(object sender, System.EventArgs e)
        {
            // If the top of the stack is a SensorDetailPage, it is removed without animation
            // before the modal closes. As a result, the page revealed afterwards is not the detail
            // page of the sensor that was just removed.
            if (_navigation.NavigationStack.Last() is SensorDetailPage)
            {
                await _navigation.PopAsync(false);
            }

            // Closes the modal that hosts this workflow. The stack is read again only after this
            // completes.
            await _navigation.PopModalAsync();

            // LastOrDefault with ?. tolerates an empty stack. The refresh runs only when the page
            // now on top is bound to a DeviceDetailViewModel.
            if (_navigation.NavigationStack.LastOrDefault()?.BindingContext is DeviceDetailViewModel viewModel)
            {
                viewModel.Refresh.Execute(null);
            }
        }

        // Static methods
        internal static IDictionary<RemoveSensorWorkflowState, BaseWorkflowStep> CreateSteps(ILocalizationService localizationService)
        {
            // This step has no fixed heading or body; both come from the view model, so they can
            // change while the sensor is being found.
            var findSensorStep = new AnimationWorkflowStep()
            {
                PrimaryButtonText = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Button_FindSensor)),
                AnimationSource = "sensor.json",
            };

            findSensorStep.SetBinding(BaseWorkflowStep.HeadingProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.Heading)));
            findSensorStep.SetBinding(BaseWorkflowStep.BodyProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.Body)));
            findSensorStep.SetBinding(BaseWorkflowStep.CommandProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.FindSensor)));
            findSensorStep.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.IsBusy)));
            findSensorStep.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepStatus)));
            findSensorStep.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepProgress)));

            // This is shown in the FoundSensor state. Its button runs ConfigureDevice, and its
            // heading and body are bound the same way as the previous step.
            var foundSensorStep = new AnimationWorkflowStep()
            {
                PrimaryButtonText = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Button_ConfigureDevice)),
                AnimationSource = "e5_nfc.json",
            };

            foundSensorStep.SetBinding(BaseWorkflowStep.HeadingProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.Heading)));
            foundSensorStep.SetBinding(BaseWorkflowStep.BodyProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.Body)));
            foundSensorStep.SetBinding(BaseWorkflowStep.CommandProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.ConfigureDevice)));
            foundSensorStep.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.IsBusy)));
            foundSensorStep.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepStatus)));
            foundSensorStep.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepProgress)));

            // This is shown in the ConfiguredDevice state. The fixed Heading is replaced by the
            // Heading binding below once a context applies. Body is not bound, so its fixed text
            // stays.
            var configureDeviceStep = new AnimationWorkflowStep()
            {
                Heading = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Heading_DeactivateSensor)),
                Body = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Body_DeactivateSensor)),
                PrimaryButtonText = localizationService.GetString(nameof(Values.Strings.RemoveSensor_Button_DeactivateSensor)),
                AnimationSource = "sensor.json",
            };

            configureDeviceStep.SetBinding(BaseWorkflowStep.HeadingProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.Heading)));
            configureDeviceStep.SetBinding(BaseWorkflowStep.CommandProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.DeactivateSensor)));
            configureDeviceStep.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.IsBusy)));
            configureDeviceStep.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepStatus)));
            configureDeviceStep.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(RemoveSensorFromNetworkViewModel.CurrentStepProgress)));

            // Insertion order sets the carousel order: FindingSensor, FoundSensor,
            // ConfiguredDevice.
            return new Dictionary<RemoveSensorWorkflowState, BaseWorkflowStep>()
            {
                { RemoveSensorWorkflowState.FindingSensor, findSensorStep },
                { RemoveSensorWorkflowState.FoundSensor, foundSensorStep },
                { RemoveSensorWorkflowState.ConfiguredDevice, configureDeviceStep }
            };
        }
    }
}
