/*
 * Runs the add-sensor workflow as a carousel of steps driven by AddSensorToNetworkViewModel, and
 * exposes the outcome through Task. The constructor builds one step per workflow state and binds
 * the steps to view-model commands and progress properties. The page then follows the view model's
 * State changes to show the matching step. A serial number arrives either typed in or from a modal
 * barcode scan, and both paths must parse a sensor model before anything reaches the view model.
 * Completion resolves Task with the resulting sensor, and cancellation cancels it.
 */
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Devices;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;
using UnitInfo = Pelvario.DeviceInstaller.Core.NFC.Models.UnitInfo;
using Pelvario.DeviceInstaller.UI.Pages.Workflows;

namespace Pelvario.DeviceInstaller.UI.Pages.Sensors
{
    public class AddSensorToNetworkPage : SensorWorkflowPage
	{
		private bool _isActivated;
		/// <summary>
		/// Settled by the view model's Completed or Canceled event; callers await it through Task.
		/// </summary>
		private readonly TaskCompletionSource<Core.Entities.Sensor> _tcs;
		private readonly IToast.Factory _toastFactory;

		public delegate AddSensorToNetworkPage Factory(string deviceSerialNumber, bool isActivated, IEnumerable<Core.Entities.Sensor> remoteSensors);

		public AddSensorToNetworkViewModel ViewModel { get; }

		public Commands.ICommand ScanBarcode { get; }

		public Commands.ICommand SetSerialNumber { get; }

		public IList<Core.Models.ISensorIdentifier> SensorOptions { get; }

		/// <summary>
		/// Each value is also a carousel item, so a step looked up here can be made the current
		/// item directly.
		/// </summary>
		public System.Collections.Generic.IDictionary<Models.Workflows.AddSensorWorkflowState, Models.Workflows.BaseWorkflowStep> Steps { get; }

		public System.Threading.Tasks.Task<Core.Entities.Sensor> Task => _tcs.Task;

		public AddSensorToNetworkPage(ILocalizationService localizationService, IPopupNavigation popupNavigation, ICommandFactory commandFactory, Pelvario.DeviceInstaller.Services.Data.Remote.IDevicesApiClient devicesApi, AddSensorToNetworkViewModel.Factory viewModelFactory, IToast.Factory toastFactory, string deviceSerialNumber, bool isActivated, IEnumerable<Core.Entities.Sensor> remoteSensors)
			: base(localizationService, popupNavigation, commandFactory)
		{
			_tcs = new TaskCompletionSource<Core.Entities.Sensor>();
			_toastFactory = toastFactory;

			Title = localizationService.GetString("AddSensor_Title");

			_isActivated = isActivated;

			ScanBarcode = commandFactory.Create(OnScanBarcode);
			SetSerialNumber = commandFactory.Create<string>(OnSetSerialNumber);

			// The steps are built before the view model exists. This is fine because CreateSteps
			// only uses nameof on ViewModel, which is evaluated at compile time and never reads
			// the still-null property.
			Steps = CreateSteps(localizationService);
			Carousel.ItemsSource = Steps.Values;

			// The view model becomes the binding context, so the path-only bindings from
			// CreateSteps refer to its members. Handlers are attached only afterwards, so a State
			// change raised inside the factory call would not move the carousel.
			BindingContext = ViewModel = viewModelFactory(deviceSerialNumber, isActivated, remoteSensors);
			ViewModel.PropertyChanged += ViewModel_PropertyChanged;
			ViewModel.Completed       += ViewModel_Completed;
			ViewModel.Canceled        += ViewModel_Canceled;
		}

		/// <summary>
		/// Always returns true and hands back a popup built from the AddSensor_Popup_Discard
		/// strings.
		/// </summary>
		protected override bool ShouldConfirmCancel(out Popups.ConfirmPopupPage confirmPopupPage)
		{
			confirmPopupPage = new Popups.ConfirmPopupPage(PopupNavigation)
			{
				Heading       = LocalizationService.GetString("AddSensor_Popup_Discard_Heading"),
				Body          = LocalizationService.GetString("AddSensor_Popup_Discard_Body"),
				CancelButton  = LocalizationService.GetString("AddSensor_Popup_Discard_Button_No"),
				ConfirmButton = LocalizationService.GetString("AddSensor_Popup_Discard_Button_Yes")
			};

			return true;
		}

		protected override void OnCancelConfirmed()
		{
			// Routes the confirmed discard through the view model's Cancel command, with this page
			// as the parameter, rather than cancelling the task here.
			ViewModel.Cancel.Execute(this);
		}

		protected override void ViewModel_Canceled(object sender, System.EventArgs e)
		{
			// TrySetCanceled ignores an already-settled task instead of throwing. The task is
			// settled before the base handler runs.
			_tcs.TrySetCanceled();
			base.ViewModel_Canceled(sender, e);
		}

		protected override void ViewModel_Completed(object sender, System.EventArgs e)
		{
			// ResultingSensor is read at the moment Completed fires. If the task already has an
			// outcome, that first outcome is kept.
			_tcs.TrySetResult(ViewModel.ResultingSensor);
			base.ViewModel_Completed(sender, e);
		}

		private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Only State changes matter here. A state with no entry in Steps leaves the carousel
			// on its current step.
			if (e.PropertyName == nameof(ViewModel.State) && Steps.TryGetValue(ViewModel.State, out var currentStep))
				Carousel.CurrentItem = currentStep;
		}

		private async Task OnScanBarcode()
		{
			try
			{
				// The status is checked first and permission is requested only when it is not
				// already granted, so a user who allowed the camera sees no prompt. Any other
				// final status, such as Denied, only logs a warning.
				var permissionStatus = await Xamarin.Essentials.Permissions.CheckStatusAsync<Permissions.Camera>();
				if (permissionStatus != Xamarin.Essentials.PermissionStatus.Granted)
					permissionStatus = await Xamarin.Essentials.Permissions.RequestAsync<Permissions.Camera>();

				if (permissionStatus == Xamarin.Essentials.PermissionStatus.Granted)
				{
					// Awaits the scanned text from the modal page. If no sensor model can be
					// parsed from it, a short toast is shown and the workflow state is left
					// unchanged.
					var barcode = await NavigateTo_ScanBarcode();
					if (!UnitInfo.TryParseSensorModel(barcode, out var sensorModel))
					{
						_toastFactory(LocalizationService.GetString("AddSensor_Toast_UnableToParseModel"), IToast.Duration.Short).Show();
						return;
					}

					// On success, a long toast shows the scanned text, and then both the raw text
					// and the parsed model go to the view model, the same call the typed-in path
					// makes.
					_toastFactory(LocalizationService.FormatString("AddSensor_Toast_FoundSensorBarcode", barcode, string.Empty), IToast.Duration.Long).Show();
					ViewModel.SelectSensor(barcode, sensorModel);
				}
				else
				{
					Log.Warning("User trying to scan barcode without camera permission");
				}
			}
			catch (OperationCanceledException ex)
			{
				// Cancellation is logged as a warning and any other exception as an error. Nothing
				// is rethrown, so the scan command never faults.
				Log.Warning(ex, "Canceled scanning sensor barcode");
			}
			catch (Exception ex)
			{
				Log.Error(ex, "Unable to scan barcode");
			}
		}

		private void OnSetSerialNumber(string serialNumber)
		{
			// Typed-in values pass the same parse check as scanned ones. An unparsable value shows
			// a toast and never reaches the view model.
			if (!UnitInfo.TryParseSensorModel(serialNumber, out var sensorModel))
			{
				_toastFactory(LocalizationService.GetString("AddSensor_Toast_UnableToParseModel"), IToast.Duration.Short).Show();
				return;
			}

			ViewModel.SelectSensor(serialNumber, sensorModel);
		}

		/// <summary>
		/// For model "401", the match is further narrowed to identifiers whose device component
		/// equals the Hatch component Id. SingleOrDefault returns null when nothing matches, but
		/// throws InvalidOperationException when more than one entry matches, so duplicates surface
		/// as an exception rather than as false.
		/// </summary>
		static internal bool TrySelectSensorIdentifier(IList<Core.Models.ISensorIdentifier> sensorIdentifiers, string model, out Core.Models.ISensorIdentifier sensorIdentifier)
		{
			sensorIdentifier = null;

			if (model == "401")
				sensorIdentifier = sensorIdentifiers.SingleOrDefault(x => x.Model == model && x.DeviceIdentifier.Component == SyveVik.Devices.ESeries.Enumerations.Default.Component.Hatch.Id);
			else
				sensorIdentifier = sensorIdentifiers.SingleOrDefault(x => x.Model == model);

			return sensorIdentifier != null;
		}

		/// <summary>
		/// Fixed texts come from localization, while changing values are bound by path to
		/// view-model members. The select step is the exception: it binds SetSerialNumber and
		/// ScanBarcode with this page as the explicit source, because those commands live on the
		/// page.
		/// </summary>
		internal IDictionary<AddSensorWorkflowState, BaseWorkflowStep> CreateSteps(ILocalizationService localizationService)
		{
			var addStep_Activate = new MultiImageWorkflowStep
			{
				Heading              = localizationService.GetString("AddSensor_Heading_Activate"),
				Body                 = localizationService.GetString("AddSensor_Body_Activate"),
				PrimaryButtonText    = localizationService.GetString("Button_Okay"),
				FirstImageSource     = "e5_activation",
				SecondImageSource    = "remove_red_sensor",
			};

			addStep_Activate.SetBinding(MultiImageWorkflowStep.CommandProperty, nameof(ViewModel.Activate));

			var addStep_SelectSensor = new SelectSensorWorkflowStep();

			addStep_SelectSensor.SetBinding(SelectSensorWorkflowStep.SetSerialNumberCommandProperty, new Binding(nameof(SetSerialNumber), source: this));
			addStep_SelectSensor.SetBinding(SelectSensorWorkflowStep.ScanBarcodeCommandProperty,     new Binding(nameof(ScanBarcode),     source: this));

			var addStep_PrepareDevice = new AnimationWorkflowStep()
			{
				Body              = localizationService.GetString("AddSensor_Body_PrepareDevice"),
				PrimaryButtonText = localizationService.GetString("AddSensor_Button_PrepareDevice"),
				AnimationSource = "e5_nfc.json",
			};

			// Here the heading is bound rather than fixed. Status and progress come from
			// view-model properties shared by every animated step.
			addStep_PrepareDevice.SetBinding(AnimationWorkflowStep.HeadingProperty,    nameof(ViewModel.Heading));
			addStep_PrepareDevice.SetBinding(AnimationWorkflowStep.CommandProperty,    nameof(ViewModel.PrepareDevice));
			addStep_PrepareDevice.SetBinding(AnimationWorkflowStep.ShowProgressProperty, nameof(ViewModel.IsBusy));
			addStep_PrepareDevice.SetBinding(AnimationWorkflowStep.StatusProperty,     nameof(ViewModel.CurrentStepStatus));
			addStep_PrepareDevice.SetBinding(AnimationWorkflowStep.ProgressProperty,   nameof(ViewModel.CurrentStepProgress));

			var addStep_ConfigureSensor = new AnimationWorkflowStep
			{
				Body              = localizationService.GetString("AddSensor_Body_ConfigureSensor"),
				PrimaryButtonText = localizationService.GetString("AddSensor_Button_ConfigureSensor"),
				AnimationSource   = "sensor.json",
				ShowProgress      = true,
			};

			addStep_ConfigureSensor.SetBinding(AnimationWorkflowStep.HeadingProperty,        nameof(ViewModel.Heading));
			addStep_ConfigureSensor.SetBinding(AnimationWorkflowStep.CommandProperty,        nameof(ViewModel.ConfigureSensor));
			addStep_ConfigureSensor.SetBinding(AnimationWorkflowStep.ShowProgressProperty,    nameof(ViewModel.IsBusy));
			addStep_ConfigureSensor.SetBinding(AnimationWorkflowStep.StatusProperty,     nameof(ViewModel.CurrentStepStatus));
			addStep_ConfigureSensor.SetBinding(AnimationWorkflowStep.ProgressProperty,   nameof(ViewModel.CurrentStepProgress));

			var addStep_ResetSensor = new AnimationWorkflowStep
			{
				Body              = localizationService.GetString("AddSensor_Body_ResetSensor"),
				PrimaryButtonText = localizationService.GetString("AddSensor_Button_ResetSensor"),
				AnimationSource   = "sensor.json",
				ShowProgress      = true,
			};

			addStep_ResetSensor.SetBinding(AnimationWorkflowStep.HeadingProperty,        nameof(ViewModel.Heading));
			addStep_ResetSensor.SetBinding(AnimationWorkflowStep.CommandProperty,        nameof(ViewModel.ResetSensor));
			addStep_ResetSensor.SetBinding(AnimationWorkflowStep.ShowProgressProperty,    nameof(ViewModel.IsBusy));
			addStep_ResetSensor.SetBinding(AnimationWorkflowStep.StatusProperty,     nameof(ViewModel.CurrentStepStatus));
			addStep_ResetSensor.SetBinding(AnimationWorkflowStep.ProgressProperty,   nameof(ViewModel.CurrentStepProgress));

			var addStep_ConfigureDevice = new AnimationWorkflowStep
			{
				Heading           = localizationService.GetString("AddSensor_Heading_ConfigureDevice"),
				PrimaryButtonText = localizationService.GetString("AddSensor_Button_ConfigureDevice"),
				AnimationSource   = "e5_nfc.json",
				ShowProgress      = true,
			};

			// This step binds Body instead of Heading, so its localized heading stays fixed while
			// the body text follows the view model.
			addStep_ConfigureDevice.SetBinding(AnimationWorkflowStep.BodyProperty,            nameof(ViewModel.Body));
			addStep_ConfigureDevice.SetBinding(AnimationWorkflowStep.CommandProperty,        nameof(ViewModel.ConfigureDevice));
			addStep_ConfigureDevice.SetBinding(AnimationWorkflowStep.ShowProgressProperty,    nameof(ViewModel.IsBusy));
			addStep_ConfigureDevice.SetBinding(AnimationWorkflowStep.StatusProperty,     nameof(ViewModel.CurrentStepStatus));
			addStep_ConfigureDevice.SetBinding(AnimationWorkflowStep.ProgressProperty,   nameof(ViewModel.CurrentStepProgress));

			// ConfiguredSensor and ResetSensor map to the same configure-device step object, so
			// both states select one carousel item. ResetingSensor maps to the reset step.
			return new Dictionary<AddSensorWorkflowState, BaseWorkflowStep>
			{
				{ AddSensorWorkflowState.ActivatingDevice,  addStep_Activate          },
				{ AddSensorWorkflowState.SelectingSensor,   addStep_SelectSensor      },
				{ AddSensorWorkflowState.SelectedSensor,    addStep_PrepareDevice     },
				{ AddSensorWorkflowState.PreparedDevice,    addStep_ConfigureSensor   },
				{ AddSensorWorkflowState.ConfiguredSensor,  addStep_ConfigureDevice   },
				{ AddSensorWorkflowState.ResetSensor,  addStep_ConfigureDevice   },
				{ AddSensorWorkflowState.ResetingSensor,  addStep_ResetSensor   },
			};
		}

		/// <summary>
		/// Pushes a modal scan page set up for sensor serial validation and returns the text its
		/// Task yields. Any exception or cancellation from that task propagates to the caller.
		/// </summary>
		static internal async Task<string> NavigateTo_ScanBarcode(INavigation navigation, ScanBarcodePage.Factory pageFactory)
		{
			var page = pageFactory(SerialNumberValidation.Sensor);
			await navigation.PushModalAsync(page);
			return await page.Task;
		}

		static internal Task<string> NavigateTo_ScanBarcode()
		{
			// Resolves both navigation and the page factory from DependencyService rather than
			// using this page's own Navigation property.
			return NavigateTo_ScanBarcode(DependencyService.Resolve<INavigation>(), DependencyService.Resolve<ScanBarcodePage.Factory>());
		}
	}
}
