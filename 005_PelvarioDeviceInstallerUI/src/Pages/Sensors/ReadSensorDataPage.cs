/*
 * Shows a one-step workflow that reads sensor data from a device and turns its outcome into an
 * awaitable task. The constructor builds the step map, gives its values to the carousel, creates
 * the view model that serves as the binding context, and subscribes to the view model's state,
 * completion and cancel events. Each State change brings the matching step into view. On
 * completion, non-null readings are stored in the devices repository and handed to the task. On
 * cancel, the task is canceled.
 */
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.UI.Values;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using Rg.Plugins.Popup.Contracts;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading.Tasks;
using Xamarin.Forms;
using Pelvario.DeviceInstaller.Core.Resources;
using Pelvario.DeviceInstaller.UI.Pages.Base;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
    public class ReadSensorDataPage : SensorWorkflowPage
    {
        /// <summary>
        /// The leading service parameters are left out of this delegate, so a caller supplies only
        /// the run-specific values. The heading and sensor serial number default to empty strings.
        /// </summary>
        public delegate ReadSensorDataPage Factory(string deviceSerialNumber, IEnumerable<ISensorIdentifier> sensors, string headingString = "", string sensorSerialNumber = "");

        // Instance members
        private readonly TaskCompletionSource<IDictionary<string, List<SensorReading>>> _tcs;
        private readonly IDevicesRepository _deviceRepository;

        public ReadSensorDataViewModel ViewModel { get; }
        public IDictionary<ReadSensorDataWorkflowState, BaseWorkflowStep> Steps { get; }

        /// <summary>
        /// Completes with the view model's readings, which can be null, or ends as canceled.
        /// Because both outcomes use TrySet calls, only the first one takes effect.
        /// </summary>
        public Task<IDictionary<string, List<SensorReading>>> Task => _tcs.Task;

        // Constructors
        public ReadSensorDataPage(
            ILocalizationService localizationService,
            IPopupNavigation popupNavigation,
            ICommandFactory commandFactory,
            IDevicesRepository deviceRepository,
            ReadSensorDataViewModel.Factory viewModelFactory,
            string deviceSerialNumber,
            IEnumerable<ISensorIdentifier> sensors,
            string headingString,
            string sensorSerialNumber)
            : base(localizationService, popupNavigation, commandFactory)
        {
            _deviceRepository = deviceRepository;
            // Created once per page, so the task resolves at most once for the life of the page.
            _tcs = new TaskCompletionSource<IDictionary<string, List<SensorReading>>>();

            Title = localizationService.GetString(nameof(Strings.ReadSensorData_Title));
            Steps = CreateSteps(localizationService, deviceSerialNumber);

            Carousel.ItemsSource = Steps.Values;
            // ViewModel is assigned before the handlers below are attached, because every handler
            // reads it.
            BindingContext = ViewModel = viewModelFactory(deviceSerialNumber, sensors);

            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            ViewModel.Completed += ViewModel_Completed;
            ViewModel.Canceled += ViewModel_Canceled;
        }

        // Instance methods
        protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
        {
            confirmPopupPage = new ConfirmPopupPage(PopupNavigation)
            {
                Heading = LocalizationService.GetString(nameof(Strings.ReadSensorData_Popup_Discard_Heading)),
                Body = LocalizationService.FormatString(nameof(Strings.ReadSensorData_Popup_Discard_Body), ViewModel.DeviceSerialNumber),
                CancelButton = LocalizationService.GetString(nameof(Strings.ReadSensorData_Popup_Discard_Button_No)),
                ConfirmButton = LocalizationService.GetString(nameof(Strings.ReadSensorData_Popup_Discard_Button_Yes)),
            };

            // Confirmation is requested only while the state is QueryingDevice. The popup is
            // filled in on every call either way.
            return ViewModel.State == ReadSensorDataWorkflowState.QueryingDevice;
        }

        protected override void OnCancelConfirmed()
        {
            ViewModel.Cancel.Execute(this);
        }

        protected override void ViewModel_Canceled(object sender, System.EventArgs e)
        {
            // The task is canceled before the base handler runs. TrySetCanceled does nothing if a
            // result was already set.
            _tcs.TrySetCanceled();

            base.ViewModel_Canceled(sender, e);
        }

        protected override void ViewModel_Completed(object sender, System.EventArgs e)
        {
            // The repository is called only with non-null readings, but a null value is still
            // passed on as the task result.
            if (ViewModel.SensorReadings != null)
            {
                _deviceRepository.AddSensorReadings(ViewModel.SensorReadings);
            }
            _tcs.TrySetResult(ViewModel.SensorReadings);

            base.ViewModel_Completed(sender, e);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A state with no entry in Steps leaves the carousel on its current item.
            if (e.PropertyName == nameof(ViewModel.State) && Steps.TryGetValue(ViewModel.State, out var step))
            {
                Carousel.CurrentItem = step;
            }
        }


        // Static methods
        internal static IDictionary<ReadSensorDataWorkflowState, BaseWorkflowStep> CreateSteps(ILocalizationService localizationService, string deviceSerialNumber)
        {
            var queryDeviceStep = new AnimationWorkflowStep()
            {
                Heading = localizationService.FormatString(nameof(Strings.ReadSensorData_Heading_QueryDevice), deviceSerialNumber),
                Body = localizationService.FormatString(nameof(Strings.ReadSensorData_Body_QueryDevice), deviceSerialNumber),
                PrimaryButtonText = localizationService.FormatString(nameof(Strings.ReadSensorData_Button_QueryDevice), deviceSerialNumber),
                AnimationSource = "e5_nfc.json",
                ShowProgress = true,
            };

            // These binding paths name view model members. Once a binding context applies, IsBusy
            // drives ShowProgress in place of the initial true.
            queryDeviceStep.SetBinding(BaseWorkflowStep.CommandProperty, new Binding(nameof(ReadSensorDataViewModel.QueryDevice)));
            queryDeviceStep.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(ReadSensorDataViewModel.IsBusy)));
            queryDeviceStep.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(ReadSensorDataViewModel.CurrentStepStatus)));
            queryDeviceStep.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(ReadSensorDataViewModel.CurrentStepProgress)));

            return new Dictionary<ReadSensorDataWorkflowState, BaseWorkflowStep>()
            {
                { ReadSensorDataWorkflowState.QueryingDevice, queryDeviceStep },
            };
        }
    }
}
