/*
 * Drives a device battery-replacement wizard as a carousel of step views, one per workflow state
 * of a view model created for the device's serial number. The constructor builds the steps, binds
 * the page to the view model and subscribes to its property changes. Each State change moves the
 * carousel to the matching step, pops back two pages when replacement completes, or opens a
 * diagnostics page. Entry steps offer a scanner icon that checks camera permission, opens a modal
 * barcode page and writes the scanned text into the view model's SearchQuery, which the entry
 * steps bind two-way.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Pages.Sensors;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    public class BatteryReplacementPage : SensorWorkflowPage
    {
        /// <summary>
        /// Created once in the constructor from the factory; it is the page's BindingContext and
        /// the source of every State change the page reacts to.
        /// </summary>
        private BatteryReplacementViewModel ViewModel;
        private string _serialNumber;
        private string _model;
        /// <summary>
        /// Kept only to be passed on, with serial number and model, when the diagnostics page is
        /// created.
        /// </summary>
        private DateTime _lastReportedDateTime;
        private RunDiagnosticsPage.Factory _runDiagnosticsPageFactory;
        private Services.IToast.Factory _toastFactory;
        private ICommandFactory _commandFactory;
        private readonly ILocalizationService _localizationService;
        /// <summary>
        /// Maps each workflow state that has a visible step to its view; states with no entry, such
        /// as completion or going to diagnostics, leave the carousel where it is.
        /// </summary>
        public IDictionary<BatteryReplacementWorkflowState, BaseWorkflowStep> Steps { get; }
        private ICommand ScannerIconTappedCommand { get; set; }

        public BatteryReplacementPage(ILocalizationService localizationService, IPopupNavigation popupNavigation, ICommandFactory commandFactory, BatteryReplacementViewModel.Factory viewModelFactory, RunDiagnosticsPage.Factory runDiagnosticsPageFactory, Services.IToast.Factory toastFactory, string serialNumber, string model, DateTime lastReportedDateTime)
            : base(localizationService, popupNavigation, commandFactory)
        {
            _serialNumber = serialNumber;
            _localizationService = localizationService;
            _model = model;
            _toastFactory = toastFactory;
            _runDiagnosticsPageFactory = runDiagnosticsPageFactory;
            _lastReportedDateTime = lastReportedDateTime;
            _commandFactory = commandFactory;

            ScannerIconTappedCommand = commandFactory.Create<string>(ScannerIconTapped);
            // The view model is created before CreateSteps runs, so the steps can take its
            // ButtonTappedCommand.
            ViewModel = viewModelFactory.Invoke(_serialNumber);
            Title = _localizationService.GetString("BatteryReplacement_Page_Title");

            // Steps must be built after _model, _serialNumber and _commandFactory are assigned,
            // since every step reads them.
            Steps = CreateSteps();
            Carousel.ItemsSource = Steps.Values;
            BindingContext = ViewModel;
            // Subscribing last means no State change is handled before the steps and carousel
            // items exist.
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        protected override bool ShouldConfirmCancel(out ConfirmPopupPage confirmPopupPage)
        {
            confirmPopupPage = new ConfirmPopupPage(PopupNavigation)
            {
                Heading = LocalizationService.GetString("BatteryReplacement_Popup_Discard_Heading"),
                Body = LocalizationService.GetString("BatteryReplacement_Popup_Discard_Body"),
                CancelButton = LocalizationService.GetString("AddSensor_Popup_Discard_Button_No"),
                ConfirmButton = LocalizationService.GetString("AddSensor_Popup_Discard_Button_Yes"),
            };

            // Always true, so every cancel shows the discard confirmation before OnCancelConfirmed
            // runs.
            return true;
        }

        protected override void OnCancelConfirmed()
        {
            // The view model is told to cancel first, then the same completion handler used on
            // success is called directly with this page as sender.
            ViewModel.Cancel.Execute(this);

            ViewModel_Completed(this, new EventArgs());
        }

        protected override void ViewModel_Canceled(object sender, EventArgs e)
        {
            base.ViewModel_Canceled(sender, e);
        }

        /// <summary>
        /// Asks for camera permission only when it is not already granted; if it is still not
        /// granted, the scan is skipped with a warning. Cancellation of the scan page is logged as
        /// a warning and any other failure as an error, so no exception leaves this handler.
        /// </summary>
        private async Task ScannerIconTapped(string scanType)
        {
            try
            {
                PermissionStatus status = await Permissions.CheckStatusAsync<Permissions.Camera>();

                if (status != PermissionStatus.Granted)
                {
                    status = await Permissions.RequestAsync<Permissions.Camera>();
                }

                if (status == PermissionStatus.Granted)
                {
                    string result = await NavigateTo_ScanBarcode(scanType);
                    
                    Log.Information($"Scanned {result}");

                    // SearchQuery is bound two-way to the entry of each scanning step, so the
                    // scanned value appears in whichever entry the user is on.
                    ViewModel.SearchQuery = result;
                }
                else
                {
                    Log.Warning("User trying to scan barcode without camera permission");
                    return;
                }
            }
            catch (OperationCanceledException ex)
            {
                Log.Warning(ex, "Canceled scanning sensor barcode");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to scan barcode");
            }
        }

        /// <summary>
        /// Maps the scan type to a validation mode, shows the scan page modally and waits on the
        /// page's Task for the scanned string.
        /// </summary>
        internal static async Task<string> NavigateTo_ScanBarcode(INavigation navigation, ScanBarcodePage.Factory pageFactory, string scanType)
        {
            SerialNumberValidation s;
            // Only the exact, case-sensitive string "battery" selects battery validation; "device"
            // or any other value falls through to device-serial validation.
            if(scanType.Equals("battery")) { s = SerialNumberValidation.Battery; } else    { s = SerialNumberValidation.DeviceSerial;  }
            ScanBarcodePage page = pageFactory.Invoke(s);
            await navigation.PushModalAsync(page);

            // The await resumes only when the scan page completes its Task, so the caller receives
            // the scanned text or the exception the Task ends with.
            return await page.Task; 
        }

        /// <summary>
        /// Overload for callers without injected services: it resolves navigation and the scan-page
        /// factory from the DependencyService and delegates to the version above.
        /// </summary>
        internal static Task<string> NavigateTo_ScanBarcode(string scanType)
        {
            INavigation navigation = DependencyService.Resolve<INavigation>();
            ScanBarcodePage.Factory pageFactory = DependencyService.Resolve<ScanBarcodePage.Factory>();
            return NavigateTo_ScanBarcode(navigation, pageFactory, scanType);
        }

        /// <summary>
        /// Builds the review-manual body from four spans in order: the main text, the support email
        /// in blue, a literal period, and a second text formatted with the device serial number.
        /// </summary>
        internal FormattedString CreateBodyString()
        {
            var formattedString = new FormattedString();
            formattedString.Spans.Add (new Span {
                Text = _localizationService.GetString("BatteryReplacement_ReviewManual_Body")
            });

            var supportEmail = new Span
            {
                TextColor = Color.Blue,
                Text = _localizationService.GetString("Reset_Device_Warning_SupportEmail"),
            };
            var period = new Span { Text = "." };

            formattedString.Spans.Add(supportEmail);
            formattedString.Spans.Add (period);
            formattedString.Spans.Add (new Span {
                    Text = _localizationService.FormatString("BatteryReplacement_ReviewManual_Body1", _serialNumber),
            });

            return formattedString;
        }

        /// <summary>
        /// Two spans: a bold red warning lead-in followed by the plain remainder of the warning.
        /// </summary>
        internal FormattedString CreateWarningString()
        {
            return new FormattedString()
            {
                Spans = 
                    {
                            new Span {
                                    TextColor = Color.Red,
                                    FontAttributes = FontAttributes.Bold,
                                    Text = _localizationService.GetString("BatteryReplacement_ReviewManual_Warning"),
                                },
                                new Span {
                                    Text = _localizationService.GetString("BatteryReplacement_ReviewManual_Warning1")
                                }
                    }
            };
        }

        /// <summary>
        /// Only State changes are handled. Completion pops two pages off the navigation stack;
        /// GoToDiagnostics pushes a diagnostics page built from serial, model and last-report time;
        /// any other state that has a step scrolls the carousel to it.
        /// </summary>
        private async void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(ViewModel.State))
            {

                if (ViewModel.State == BatteryReplacementWorkflowState.BatteryReplacementComplete)
                {
                    Navigation.PopAsync();
                    Navigation.PopAsync();
                }

                if (ViewModel.State == BatteryReplacementWorkflowState.GoToDiagnostics) {

                    INavigation navigation = DependencyService.Resolve<INavigation>();
                    RunDiagnosticsPage page = _runDiagnosticsPageFactory.Invoke(_serialNumber,_model,_lastReportedDateTime);
                    await navigation.PushAsync(page).ConfigureAwait(false);
                }

                // Runs for every State change, including the two handled above; those two are not
                // keys of Steps, so the carousel is not moved for them.
                if (Steps.TryGetValue(ViewModel.State, out var step))
                {
                    Carousel.CurrentItem = step;
                }
            }
        }

        /// <summary>
        /// Creates the seven step views keyed by workflow state. Images and animations are picked
        /// by model: exactly "E5" gets the E5 assets, any other model string gets the E4 ones.
        /// Every step's primary button uses the view model's ButtonTappedCommand, so the view model
        /// decides what each tap does.
        /// </summary>
        private IDictionary<BatteryReplacementWorkflowState, BaseWorkflowStep> CreateSteps()
        {
            var ReviewManual = new ImageWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_ReviewManual_Title"),
                Body = CreateBodyString(),
                BottomWarning = CreateWarningString(),
                ImageSource = _model.Equals("E5") ? ImageSource.FromFile("battery_E5_01.png") : ImageSource.FromFile("battery_E4_01.png"),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacement_ReviewManual_ManualReviewed_Button"),
                Command = ViewModel?.ButtonTappedCommand
            };

            var VerifyDeviceSerialNumber = new AnimationWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_VerifyDeviceSerial_Heading"),
                Body = _localizationService.FormatString("BatteryReplacement_VerifyDeviceSerial_Body", $"{_serialNumber}"),
                ShowNote = true,
                AnimationSource = _model.Equals("E5") ? "e5_nfc.json" : "e4_nfc.json",
                Note = _localizationService.GetString("BatteryReplacement_VerifyDeviceSerial_Note"),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacmeent_VerifyDeviceSerial_Verify_Button"),
                Command = ViewModel?.ButtonTappedCommand
            };

            // These bindings let the verify step show progress, a progress value and status text
            // from the view model, with the primary button enabled only while IsBusy is false, via
            // the negating converter.
            VerifyDeviceSerialNumber.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(BatteryReplacementViewModel.ShowProgress)));
            VerifyDeviceSerialNumber.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(ViewModel.CurrentStepProgress)));
            VerifyDeviceSerialNumber.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(ViewModel.StatusText)));
            VerifyDeviceSerialNumber.SetBinding(BaseWorkflowStep.PrimaryButtonEnabledProperty, new Binding(nameof(ViewModel.IsBusy), converter: new NegateConverter()));

            var ScanBatterySerialNumber = new ImageWithEntryWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_ScanBatterySerial_Heading"),
                Body = _localizationService.FormatString("BatteryReplacement_ScanBatterySerial_Body", _serialNumber),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacement_ScanBatterySerial_Save_Button"),
                ImageSource = _model.Equals("E5") ? ImageSource.FromFile("battery_E5_03.png") : ImageSource.FromFile("battery_E4_03.png"),
                Command = ViewModel?.ButtonTappedCommand,
                ScannerIconTappedCommand = _commandFactory.Create(async () => { await ScannerIconTapped("battery"); }),
                SearchPlaceholder = _localizationService.GetString("BatteryReplacement_Battery_Placeholder_Search"),
            };

            // All three entry steps bind the same SearchQuery, so a value typed or scanned on one
            // step is still present when the next entry step appears.
            ScanBatterySerialNumber.SetBinding(ImageWithEntryWorkflowStep.SearchQueryProperty, new Binding(nameof(ViewModel.SearchQuery), BindingMode.TwoWay));

            var UninstallBattery = new ImageWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_UninstallBattery_Heading"),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacement_UninstallBattery_Selected_Button"),
                ImageSource = _model.Equals("E5") ? ImageSource.FromFile("battery_E5_04.png") : ImageSource.FromFile("battery_E4_04.png"),
                Command = ViewModel?.ButtonTappedCommand
            };
            // The literal "{0}" is passed as the first format argument and the serial number as
            // the second; the resulting text is used below as the binding's StringFormat, where
            // OldBatterySerialNumber supplies the value.
            var bodyBinding = _localizationService.FormatString("BatteryReplavement_UninstallBattery_Body","{0}",$"{_serialNumber}");
            // The arguments fill the Binding constructor in order (path, mode, converter,
            // converter parameter, string format, source), so only the path, the two-way mode and
            // the string format are set.
            UninstallBattery.SetBinding(BaseWorkflowStep.BodyProperty, new Binding(nameof(ViewModel.OldBatterySerialNumber),BindingMode.TwoWay,null,null,bodyBinding,null));

            var ScanNewSerialNumber = new ImageWithEntryWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_ReplaceBattery_Heading"),
                Body = _localizationService.FormatString("BatteryReplacement_ReplaceBattery_Body", $"{_serialNumber}"),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacement_ScanBatterySerial_Save_Button"),
                ImageSource = _model.Equals("E5") ? ImageSource.FromFile("battery_E5_03.png") : ImageSource.FromFile("battery_E4_03.png"),
                Command = ViewModel?.ButtonTappedCommand,
                ScannerIconTappedCommand = _commandFactory.Create(async () => { await ScannerIconTapped("battery"); }),
                SearchPlaceholder = _localizationService.GetString("BatteryReplacement_New_Battery_Placeholder_Search"),
            };

            ScanNewSerialNumber.SetBinding(ImageWithEntryWorkflowStep.SearchQueryProperty, new Binding(nameof(ViewModel.SearchQuery), BindingMode.TwoWay));

            // The device-serial step uses highlighted scan images whose file names differ between
            // the two models.
            var ScanDeviceSerialNumber = new ImageWithEntryWorkflowStep()
            {
                Heading = _localizationService.GetString("BatteryReplacement_ScanDeviceSerialNumber_Heading"),
                Body = _localizationService.FormatString("BatteryReplacement_ScanDeviceSerialNumber_Body",_serialNumber),
                ImageSource = _model.Equals("E5") ? ImageSource.FromFile("battery_E5_Scan_Highlighted.png") : ImageSource.FromFile("battery_E4_Scan_Highlight.png"),
                PrimaryButtonText = _localizationService.GetString("RunDiagnostics_Continue"),
                Command = ViewModel?.ButtonTappedCommand,
                ScannerIconTappedCommand = _commandFactory.Create(async () => { await ScannerIconTapped("device"); }),
                SearchPlaceholder = _localizationService.GetString("BatteryReplacement_Device_Placeholder_Search"),
            };
            ScanDeviceSerialNumber.SetBinding(ImageWithEntryWorkflowStep.SearchQueryProperty, new Binding(nameof(ViewModel.SearchQuery), BindingMode.TwoWay));

            var VerifyDeviceSerialNumberLabel = new AnimationWorkflowStep
            {
                Heading = _localizationService.GetString("BatteryReplacement_VerifySerialNumberLabel_Heading"),
                Body = _localizationService.FormatString("BatteryReplacement_VerifySerialNumberLabel_Body", $"{_serialNumber}"),
                ShowNote = true,
                AnimationSource = _model.Equals("E5") ? "e5_nfc.json" : "e4_nfc.json",
                Note = _localizationService.GetString("BatteryReplacement_VerifyDeviceSerial_Note"),
                PrimaryButtonText = _localizationService.GetString("BatteryReplacmeent_VerifyDeviceSerial_Verify_Button"),
                Command = ViewModel?.ButtonTappedCommand
            };

            // Same progress, status and busy-driven button bindings as the first verify step, so
            // both verify steps show the view model's progress the same way.
            VerifyDeviceSerialNumberLabel.SetBinding(BaseWorkflowStep.ShowProgressProperty, new Binding(nameof(BatteryReplacementViewModel.ShowProgress)));
            VerifyDeviceSerialNumberLabel.SetBinding(BaseWorkflowStep.ProgressProperty, new Binding(nameof(ViewModel.CurrentStepProgress)));
            VerifyDeviceSerialNumberLabel.SetBinding(BaseWorkflowStep.StatusProperty, new Binding(nameof(ViewModel.StatusText)));
            VerifyDeviceSerialNumberLabel.SetBinding(BaseWorkflowStep.PrimaryButtonEnabledProperty, new Binding(nameof(ViewModel.IsBusy), converter: new NegateConverter()));

            return new Dictionary<BatteryReplacementWorkflowState, BaseWorkflowStep>
            {
                {BatteryReplacementWorkflowState.ReviewManual,ReviewManual },
                {BatteryReplacementWorkflowState.VerifyDeviceSerialNumber, VerifyDeviceSerialNumber },
                {BatteryReplacementWorkflowState.ScanBatterySerialNumber,ScanBatterySerialNumber },
                {BatteryReplacementWorkflowState.UninstallBattery,UninstallBattery },
                {BatteryReplacementWorkflowState.ScanNewSerialNumber,ScanNewSerialNumber },
                {BatteryReplacementWorkflowState.ScanDeviceSerialNumber,ScanDeviceSerialNumber },
                {BatteryReplacementWorkflowState.VerifyDeviceSerialNumberLabel,VerifyDeviceSerialNumberLabel }
            };
        }
        /// <summary>
        /// Takes only the per-device values, the serial number, model and last report time; the
        /// other constructor parameters are not part of the delegate.
        /// </summary>
        public delegate BatteryReplacementPage Factory(string serialNumber, string model,DateTime lastReportedDateTime);
    }
}
