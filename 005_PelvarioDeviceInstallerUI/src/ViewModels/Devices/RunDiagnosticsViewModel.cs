/*
 * Runs an NFC diagnostics session on one E-series unit, picked by serial number, and reports
 * progress and outcome to the page. A tap on StartDiagnostics checks a per-serial record of run
 * times kept in preferences, opens a diagnostics-logger session and runs PrepareDevice.
 * PrepareDevice connects over NFC, wakes the unit, checks its serial number and its magnet, then
 * calls StepCompleted. From there the State property drives the run: each change raises
 * PropertyChanged, the handler starts the test for the new state, and each test ends by asking the
 * diagnostics helper for the next state or by calling ErrorOccurred. The NFC device, cancellation
 * token, progress counter and reset flags are fields shared by all steps, so PrepareDevice must
 * run before any test state is entered.
 */
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.Services.NFC.Jobs;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Converters;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Helpers.Diagnostics;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Services;
using SyveVik.Devices.ESeries.Abstractions.Exceptions;
using Newtonsoft.Json;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Serilog;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// Derives from the sensor workflow view model, whose LocalizationService, Notification,
    /// ShowNotification and DismissNotification members supply every status text and snackbar used
    /// here.
    /// </summary>
    public class RunDiagnosticsViewModel : Sensors.SensorWorkflowViewModel
    {
        /// <summary>
        /// Values for the unit under test. The serial number is compared with what the device
        /// reports. The model chooses the messaging version and the activation image. The last
        /// call-in time decides whether a call-in is requested.
        /// </summary>
        private readonly string _serialNumber;
        private readonly string _model;
        private readonly DateTime _lastReportedIn;
        /// <summary>
        /// A new source is made by every PrepareDevice call. Its token is copied into
        /// _cancellationToken so that the tests started later from the State handler share it, and
        /// the error handlers cancel it.
        /// </summary>
        private CancellationTokenSource _cts;
        /// <summary>
        /// Preferences key under which a JSON object maps each serial number to the UTC time its
        /// last diagnostics run was started.
        /// </summary>
        private const string DiagnosticsRunTimesKey = "diagnostic_run_times";
        private Pelvario.DeviceInstaller.UI.Models.Workflows.RunDiagnosticsDeviceWorkflowStep _state;

        public ICommand ContinueCommand { get; set; }
        public ICommand ErrorCommand { get; set; }
        public ICommand DiagnosticsComplete { get; set; }
        public ICommand StartDiagnostics { get; set; }
        public ICommand BackToAdvancedOptions { get; set; }

        /// <summary>
        /// Both are read once from preferences at construction. They go with every EndSession call
        /// and are used to look up and update the device record after the firmware check.
        /// </summary>
        protected int AccountId { get; }
        protected string Workspace { get; }

        /// <summary>
        /// Setting State is what moves the workflow on: the private setter goes through
        /// SetProperty, and the resulting PropertyChanged event reaches
        /// RunDiagnosticsViewModel_PropertyChanged, which starts the matching step.
        /// </summary>
        public Pelvario.DeviceInstaller.UI.Models.Workflows.RunDiagnosticsDeviceWorkflowStep State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly INfcAdapter _nfcAdapter;
        private readonly INotificationHelper _notificationHelper;
        private readonly IDiagnosticsLogger _diagnosticsLogger;
        private readonly IDevicesRepository _devicesRepository;
        private readonly IDevicesApiClient _devicesApiClient;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private CancellationToken _cancellationToken;
        /// <summary>
        /// Every ResetDevice call sets this flag, and GetCellInfo and RequestGNSSFix read it. A
        /// single reset anywhere in the run therefore uses up the one reset-and-retry that both of
        /// those allow.
        /// </summary>
        private bool _deviceHasBeenReset;
        /// <summary>
        /// Only ever set to true, so the 60-second SIM retry in GetSimId happens at most once in
        /// the life of this view model.
        /// </summary>
        private bool _hasCheckedForSimId;
        /// <summary>
        /// Created in PrepareDevice from the connected tag and handed to each test by the State
        /// handler; before PrepareDevice gets that far it is null.
        /// </summary>
        private IESeriesNfcDevice _eSeries;
        private IDiagnosticsHelper _diagnosticsHelper;


        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Guards CancelConfirmTapped. Nothing in this class sets it back to false, so only the
        /// first back tap navigates.
        /// </summary>
        private bool _cancelProcess;
        public bool CancelProcess
        {
            get => _cancelProcess;
            set => SetProperty(ref _cancelProcess, value);
        }

        private double _currentStepProgress;
        public double CurrentStepProgress
        {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }

        private string _currentStepStatus;

        public string CurrentStepStatus
        {
            get => _currentStepStatus;
            set => SetProperty(ref _currentStepStatus, value);
        }

        private bool _showProgress;
        public bool ShowProgress
        {
            get => _showProgress;
            set => SetProperty(ref _showProgress, value);
        }

        /// <summary>
        /// Both are doubles, so _progress++ / _numSteps gives a fraction rather than integer
        /// division. With _numSteps at 9, the first step shows 0, the second 1/9 ≈ 0.11 and the
        /// fifth 4/9 ≈ 0.44. The postfix increment means each value counts the steps already
        /// passed.
        /// </summary>
        private double _numSteps;
        private double _progress;
        /// <summary>
        /// Keeps the services and per-unit values, starts in ConfirmDeviceIsOutside, builds the
        /// diagnostics logger from the signed-in account's codes and wires the five commands.
        /// </summary>
        public RunDiagnosticsViewModel(ILocalizationService localizationService,
                                       ISnackbar.Factory snackbarFactory,
                                       ICommandFactory commandFactory,
                                       IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
                                       INfcAdapter nfcAdapter,
                                       IESeriesNfcDeviceService deviceService,
                                       INotificationHelper notificationHelper,
                                       IDiagnosticsLogger.Factory diagnosticsLoggerFactory,
                                       IAuthService authService,
                                       IDevicesApiClient devicesApiClient,
                                       IDevicesRepository devicesRepository,
                                       IDiagnosticsHelper diagnosticsHelper,
                                       IPreferences preferences,
                                       string serialNumber,
                                       string model,
                                       DateTime lastReportedIn) : base(localizationService, snackbarFactory, commandFactory)
        {
            _serialNumber = serialNumber;
            _model = model;
            _lastReportedIn = lastReportedIn;
            _nfcAdapter = nfcAdapter;
            _deviceService = deviceService;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _notificationHelper = notificationHelper;
            _devicesApiClient = devicesApiClient;
            _devicesRepository = devicesRepository;
            _deviceHasBeenReset = false;
            _diagnosticsHelper = diagnosticsHelper;
            // This state is set before the PropertyChanged subscription below, so the handler
            // never sees it. If the subscription came first, the handler's default case would turn
            // ConfirmDeviceIsOutside into StartDiagnosticCheck at once.
            State = Models.Workflows.RunDiagnosticsDeviceWorkflowStep.ConfirmDeviceIsOutside;

            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            var dict = new Dictionary<string,string>();
            // The account must write both CompanyCode and ActivationCode into the dictionary. If
            // authService or its Account is null, the dictionary stays empty and the indexer on
            // the next line throws KeyNotFoundException, so construction fails.
            authService?.Account?.Populate(dict);
            _diagnosticsLogger = diagnosticsLoggerFactory(dict["CompanyCode"], dict["ActivationCode"]);

            ShowProgress = false;
            IsBusy = false;
            CancelProcess = false;
            CurrentStepProgress = 0.0;
            // PrepareDevice makes four progress updates and each of the four tests makes one. If
            // each test runs once, those eight updates show 0/9 through 7/9 before
            // DiagnosticsCompleted sets the final value.
            _numSteps = 9;
            _progress = 0.0;

            PropertyChanged += RunDiagnosticsViewModel_PropertyChanged;

            // BackToAdvancedOptions goes through CancelConfirmTapped, which pops the page.
            // DiagnosticsComplete takes the success flag as its command parameter.
            ContinueCommand = commandFactory.Create(ContinueTapped);
            ErrorCommand = commandFactory.Create(ErrorOccurred);
            DiagnosticsComplete = commandFactory.Create<bool>(DiagnosticsCompleted);
            StartDiagnostics = commandFactory.Create(RunDiagnosticsTapped);
            BackToAdvancedOptions = commandFactory.Create(CancelConfirmTapped);
        }

        /// <summary>
        /// Because this handler is async void, the setter that raised the event returns as soon as
        /// the chosen step reaches its first unfinished await. A step that calls StepCompleted
        /// therefore carries on with its own remaining lines while the next step is already
        /// running.
        /// </summary>
        private async void RunDiagnosticsViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only changes of State matter here. Changes to IsBusy, progress and the other bound
            // properties come through the same event and are ignored.
            if (e.PropertyName.Equals("State"))
            {
                switch (State)
                {
                    // Each test state runs its test with the device and token that PrepareDevice
                    // stored in fields.
                    case RunDiagnosticsDeviceWorkflowStep.CheckFirmwareVersion:
                        await TestFirmwareVersionAsync(_eSeries, _cancellationToken);
                        break;
                    case RunDiagnosticsDeviceWorkflowStep.TestModem:
                        await RunCellularModemTest(_eSeries, _cancellationToken);
                        break;
                    case RunDiagnosticsDeviceWorkflowStep.TestGNSS:
                        await TestGNSS(_eSeries, _cancellationToken);
                        break;
                    case RunDiagnosticsDeviceWorkflowStep.GetFileNames:
                        await TestActiveFileList(_eSeries, _cancellationToken);
                        break;
                    case RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckComplete:
                        await DiagnosticsCompleted(true);
                        break;
                    case RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckCompleteWithError:
                        await DiagnosticsCompleted(false);
                        break;
                    // The page navigates away on ReplaceDevice, so that state is kept.
                    case RunDiagnosticsDeviceWorkflowStep.ReplaceDevice:
                        break;
                    // Every other state without its own case, including PotentialIssueFound, is
                    // turned into StartDiagnosticCheck at once.
                    default:
                        State = RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck;
                        break;
                }
            }
        }

        /// <summary>
        /// Pushes an OK-only popup naming the expected serial number. It is shown when the unit
        /// cannot be woken but still answers with its system file.
        /// </summary>
        internal async Task ShowAlert_BatteryReplacement(IPopupNavigation popupNavigation, ILocalizationService localizationService, SimplePopupPage.Factory popupFactory)
        {
            SimplePopupPage popup = popupFactory();
            popup.Heading = localizationService.GetString("ResetDevice_Alert_Battery_Title");
            popup.Body = localizationService.FormatString("ResetDevice_Alert_Battery_Body", _serialNumber);
            popup.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// The parameterless overloads resolve the popup navigation, localization service and popup
        /// factory from DependencyService and pass them to the overload that takes them, so the
        /// popup logic can also be driven with other instances.
        /// </summary>
        internal Task ShowAlert_BatteryReplacement() => ShowAlert_BatteryReplacement(DependencyService.Resolve<IPopupNavigation>(),
                                                                                     DependencyService.Resolve<ILocalizationService>(),
                                                                                     DependencyService.Resolve<SimplePopupPage.Factory>());

        internal Task ShowPopup_DiagnosticsComplete() => ShowPopup_DiagnosticsComplete(DependencyService.Resolve<IPopupNavigation>(),
                                                                                       DependencyService.Resolve<ILocalizationService>(),
                                                                                       DependencyService.Resolve<SimplePopupPage.Factory>());

        /// <summary>
        /// Sets only the heading and a body naming the serial number; no button text is set here.
        /// </summary>
        internal async Task ShowPopup_DiagnosticsComplete(IPopupNavigation popupNavigation, ILocalizationService localizationService, SimplePopupPage.Factory popupFactory)
        {
            SimplePopupPage popup = popupFactory();
            popup.Heading = localizationService.GetString("RunDiagnostics_CompleteDialog_Heading");
            popup.Body = localizationService.FormatString("RunDiagnostics_CompleteDialog_Body", _serialNumber);

            await popupNavigation.PushAsync(popup);
        }

        internal Task ShowPopup_ActivateDevice() => ShowPopup_ActivateDevice(DependencyService.Resolve<IPopupNavigation>(),
                                                                             DependencyService.Resolve<ILocalizationService>(),
                                                                             DependencyService.Resolve<ImagePopupPage.Factory>());

        /// <summary>
        /// Shown when the unit's open-close reading is true, meaning a magnet is present. The image
        /// depends on the model: "E5" gets e5_activation and any other non-null model gets
        /// e4_activation. A null model makes Equals throw.
        /// </summary>
        internal async Task ShowPopup_ActivateDevice(IPopupNavigation popupNavigation, ILocalizationService localizationService, ImagePopupPage.Factory popupFactory)
        {
            ImagePopupPage popup = popupFactory();
            popup.Heading = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Heading");
            popup.Body = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Body");
            popup.Image = _model.Equals("E5") ? "e5_activation" : "e4_activation";
            popup.ConfirmButton = localizationService.GetString("Button_Okay");
            // An empty cancel caption leaves only the OK button for the user to choose.
            popup.CancelButton = string.Empty;
            // OK leads to GoBack, which puts the workflow back at StartDiagnosticCheck.
            popup.OkayCommand = new Command(() => GoBack());

            await popupNavigation.PushAsync(popup);
        }

        internal Task ShowPopup_IssueOccurred() => ShowPopup_IssueOccurred(DependencyService.Resolve<IPopupNavigation>(),
                                                                           DependencyService.Resolve<ILocalizationService>(),
                                                                           DependencyService.Resolve<ConfirmPopupPage.Factory>());

        /// <summary>
        /// Shown after ErrorOccurred. It asks whether to pick a new device and ties each answer to
        /// a State change that the handler acts on.
        /// </summary>
        internal async Task ShowPopup_IssueOccurred(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory confirmPopupFactory)
        {
            ConfirmPopupPage popup = confirmPopupFactory();
            popup.Heading = localizationService.GetString("RunDiagnostics_Error_Heading");
            popup.Body = localizationService.FormatString("RunDiagnostics_Error_Body", _serialNumber);
            popup.ConfirmButton = localizationService.GetString("RunDiagnostics_SelectNewDevice_Button");
            popup.CancelButton = localizationService.GetString("RunDiagnostics_No_Button");
            // The page takes the user on to replacing the device.
            popup.ConfirmCommand = new Command(() => State = RunDiagnosticsDeviceWorkflowStep.ReplaceDevice);
            // Declining moves to DiagnosticsCheckCompleteWithError, and the handler answers that
            // by calling DiagnosticsCompleted(false).
            popup.CancelCommand = new Command(() => State = RunDiagnosticsDeviceWorkflowStep.DiagnosticsCheckCompleteWithError);

            await popupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// Used as the OK action of the activation popup. It has the same effect as ContinueTapped.
        /// </summary>
        private void GoBack()
        {
            State = RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck;
        }

        private void ContinueTapped()
        {
            State = RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck;
        }



        /// <summary>
        /// Common failure path for the tests. It ends the logger session as failed and moves to
        /// PotentialIssueFound, which the handler's default case at once changes to
        /// StartDiagnosticCheck. It then asks the user about replacing the device. It does not
        /// clear progress, ShowProgress or the NFC adapter.
        /// </summary>
        private async Task ErrorOccurred()
        {
            Log.Information("Error occurred called");
            _diagnosticsLogger.EndSession(AccountId, Workspace, false);
            State = RunDiagnosticsDeviceWorkflowStep.PotentialIssueFound;
            await ShowPopup_IssueOccurred();
        }

        /// <summary>
        /// Reached from the State handler for both completion states and from the
        /// DiagnosticsComplete command. Only success shows the completion popup; either way the
        /// logger session is ended with the given status.
        /// </summary>
        private async Task DiagnosticsCompleted(bool diagnosticsStatus)
        {
            if (diagnosticsStatus)
            {
                await ShowPopup_DiagnosticsComplete();
            }
            CurrentStepProgress = _numSteps;
            _diagnosticsLogger.EndSession(AccountId, Workspace, diagnosticsStatus);
        }

        /// <summary>
        /// The CancelProcess check makes repeated taps while navigation is under way do nothing.
        /// Once set, it also blocks every later tap.
        /// </summary>
        private async Task CancelConfirmTapped()
        {
            if (!CancelProcess)
            {
                CancelProcess = true;

                await OnCancelConfirmed().ConfigureAwait(false);
            }
        }

        /// <summary>
        /// An empty or missing preference starts from an empty map; otherwise the stored JSON is
        /// read as serial number to DateTime. The helper decides from that map whether this serial
        /// may run now. When it may, the start time is written back before the run begins, so a run
        /// that later fails still counts toward the wait.
        /// </summary>
        private async void RunDiagnosticsTapped()
        {
            var diagnosticPreferences = Xamarin.Essentials.Preferences.Get(DiagnosticsRunTimesKey, "");
            Dictionary<string, DateTime> runPrefs = string.IsNullOrEmpty(diagnosticPreferences) ? new Dictionary<string, DateTime>() : JsonConvert.DeserializeObject<Dictionary<string, DateTime>>(diagnosticPreferences);
            if (_diagnosticsHelper.CanRunDiagnostics(runPrefs, _serialNumber))
            {
                // Overwrites any earlier entry for this serial and keeps the entries for other
                // serials. For example, a map holding serials A and B becomes a map where only A's
                // time changes when A is run.
                runPrefs[_serialNumber] = DateTime.UtcNow;
                var newPrefs = JsonConvert.SerializeObject(runPrefs, Newtonsoft.Json.Formatting.Indented);
                Xamarin.Essentials.Preferences.Set(DiagnosticsRunTimesKey, newPrefs);
                _diagnosticsLogger.StartSession(_serialNumber);
                await PrepareDevice();
            }
            else
            {
                // Too soon for this serial: only a long toast is shown. No logger session is
                // opened and the stored times are left untouched.
                var toastFactory = DependencyService.Resolve<IToast.Factory>();
                var localizationService = DependencyService.Resolve<ILocalizationService>();
                var toast = toastFactory(localizationService.GetString("RunDiagnostics_Delay_Toast"), IToast.Duration.Long);
                toast.Show();
            }
        }

        /// <summary>
        /// The order of steps lives in the diagnostics helper. Setting the returned state fires the
        /// handler, which starts that step.
        /// </summary>
        private void StepCompleted()
        {
            State = _diagnosticsHelper.GetNextStep(State);
        }

        /// <summary>
        /// Puts the page back at its idle start: it clears the status text and progress count,
        /// hides progress, resets the NFC adapter and clears IsBusy. It neither ends the logger
        /// session nor cancels _cts.
        /// </summary>
        private void ResetToStart()
        {
            CurrentStepStatus = string.Empty;
            _progress = 0;
            State = RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck;
            ShowProgress = false;
            _nfcAdapter.Reset();
            IsBusy = false;
        }

        /// <summary>
        /// Waits for the battery popup to be pushed, then clears the progress display and the
        /// adapter like ResetToStart, but leaves State and IsBusy as they are.
        /// </summary>
        private async Task ShowBatteryAlert()
        {
            await ShowAlert_BatteryReplacement();
            CurrentStepStatus = string.Empty;
            _progress = 0;
            ShowProgress = false;
            _nfcAdapter.Reset();
        }

        /// <summary>
        /// Runs steps 1 to 4 of the run. Each failure either resets, shows a snackbar and returns,
        /// or throws into the catches at the end. Only full success calls StepCompleted to hand
        /// over to the tests.
        /// </summary>
        private async Task PrepareDevice()
        {
            IsBusy = true;
            ShowProgress = true;
            // A fresh source for every attempt, so an earlier cancellation does not carry into
            // this run.
            _cts = new CancellationTokenSource();
            _cancellationToken = _cts.Token;

            try
            {
                // Without NFC nothing below can work. The page is reset before the unavailable-NFC
                // message is shown.
                if (!_nfcAdapter.IsAvailable())
                {
                    Log.Error("NFC is not availble or enabled");
                    ResetToStart();
                    await _notificationHelper.ShowNFCUnavailableError();
                    return;
                }

                // Clears any snackbar left from an earlier attempt. The catches below show their
                // message only when Notification is null, so this lets them report the new
                // failure.
                DismissNotification();

                // STEP 1 - Find NFC Communications
                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");
                // Waits for a tag to come into range. Cancelling the token ends the wait with a
                // TaskCanceledException, which the first catch below handles.
                var tag = await _nfcAdapter.FindAndConnect(_cancellationToken);

                // The unit's messaging version (BogieIQ/WagonIQ V2, others V1) before its device is made.
                ESeriesParserFactory.SetVersion(UnitInfo.Models.GetMessagingVersion(_model));
                _eSeries = _eSeriesNfcDeviceFactory(tag);

                // STEP 2 - Wake device
                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");
                try
                {
                    // A false result means the unit did not wake. The page resets and the run
                    // stops without ending the logger session.
                    if (!await _deviceService.EnsureActivated(_eSeries, _cancellationToken))
                    {
                        Log.Error("Unable to wake device");
                        _diagnosticsLogger.Log("The app was unable to wake the device.");
                        ResetToStart();
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_Connection_Error_During_Communication"));
                        return;
                    }
                }
                catch (InvalidMessageFormatException) 
                {
                    Log.Error("Received invalid message format exception");
                }
                catch (NfcCommuncicationException ex)
                {
                    // Verify presence of system file before trying to reset the device
                    SystemInfo info = _eSeries.ReadNDefInfo();

                    if (!string.IsNullOrEmpty(info.SerialNumber) && !_serialNumber.Equals(info.SerialNumber))
                    {
                        ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", info.SerialNumber, _serialNumber));
                        ResetToStart();
                        _diagnosticsLogger.EndSession(AccountId, Workspace, false);
                        return;
                    }
                    else if (_eSeries.VerifySystemFile())
                    {
                        _diagnosticsLogger.Log("Battery determined to be dead. Stopping diagnostics run.");
                        _diagnosticsLogger.EndSession(AccountId, Workspace, false);
                        await ShowBatteryAlert();
                        return;
                    }
                    else
                    {

                        Log.Error("Unable to wake device");
                        ResetToStart();
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_Connection_Error_During_Communication"));
                        return;
                    }
                }

                // STEP 3 - Get Device info
                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(_eSeries, _cancellationToken);
                // A null unit info and a serial mismatch both reset the page and return, and
                // neither ends the logger session. The mismatch snackbar shows the serial that was
                // read and the one expected.
                if (unitInfo == null)
                {
                    Log.Error("Returned null from UnitInfo reqeust");
                    _diagnosticsLogger.Log("Unable to fetch unit info data from device. Ending Diagnostics");
                    ResetToStart();
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    return;
                }
                else if (unitInfo.SerialNumber != _serialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, _serialNumber));
                    ResetToStart();
                    _diagnosticsLogger.Log($"Serial number {unitInfo.SerialNumber} does not match device chosen by the user, {_serialNumber}. Ending Diagnostics");
                    return;
                }

                // STEP 4 - Check for magnet
                Log.Information("Checking if a magnet is present");

                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Checking_Device_IsActivated");
                // An empty reading list, or a first reading that is not an open-close reading,
                // throws NfcCommuncicationException. The general catch below turns that into the
                // generic NFC snackbar.
                var sensorData = (await _deviceService.GetProximityData(_eSeries, unitInfo?.DeviceIdentifier, _cancellationToken)).ToList();
                if (sensorData != null && sensorData.Count > 0)
                {
                    // Only the first reading is looked at. True means a magnet is present: the
                    // activation popup is shown and the run stops without StepCompleted. False
                    // lets the run go on.
                    if (sensorData.FirstOrDefault() is SensorReading.OpenClose existingData)
                    {
                        if (existingData.Value)
                        {
                            _diagnosticsLogger.Log("Magnet detected on device. Ending Diagnostics");
                            await ShowPopup_ActivateDevice();
                            CurrentStepStatus = string.Empty;
                            _progress = 0;
                            ShowProgress = false;
                            _nfcAdapter.Reset();
                            return;
                        }
                    }
                    else
                    {
                        _diagnosticsLogger.Log("Did not receive sensor readings. Unable to determine if a magnet is present");
                        throw new NfcCommuncicationException("Unable to determine magnet status");
                    }
                }
                else
                {
                    _diagnosticsLogger.Log("An error occurred determining magnet status on device");
                    throw new NfcCommuncicationException("Unable to determine magnet status");
                }
               
                // Hands over to the diagnostics helper's next state, and PrepareDevice then
                // returns while that step runs.
                StepCompleted();
			}
            catch (TaskCanceledException)
            {
                ResetToStart();
                if(Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("RunDiagnostics_Snackbar_Error"));
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Error preparing device for diagnostics");
                ResetToStart();
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                State = RunDiagnosticsDeviceWorkflowStep.StartDiagnosticCheck;
                _cts.Cancel();
            }
        }

        /// <summary>
        /// Step 5: reads the cell settings, then either trusts a recent call-in or asks the unit to
        /// call in, and reads its SIM identity. Missing cell or SIM data and failed call-ins go
        /// through ErrorOccurred. The catches at the end clear the progress display and show a
        /// snackbar but, unlike ErrorOccurred, do not change State or end the logger session.
        /// </summary>
        private async Task RunCellularModemTest(IESeriesNfcDevice device, CancellationToken cancellationToken)
        {
            try
            {
                // STEP 5 - Get Cell Info and call In
                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Status_TestingModem");

                // GetCellInfo may reset the unit and read once more before giving up.
                var info = await GetCellInfo(device, cancellationToken);
                if (!info.HasInfo())
                {
                    _diagnosticsLogger.Log($"The app did not receive Cell info data (APN, Primary DNS or Secondary DNS)");
                    await ErrorOccurred();
                    return;
                }
                else
                {
                    _diagnosticsLogger.Log($"Cell info retrieved successfully - APN: {info.APN}, Primary DNS: {info.PrimaryDNS}, Secondary DNS: {info.SecondaryDNS}");
                }

                _diagnosticsLogger.Log($"Device last called in on {_lastReportedIn}");
                // TimeSpan.Days counts whole days only: a unit last heard from 3 days and 20 hours
                // ago gives 3.
                var numDays = (DateTime.UtcNow - _lastReportedIn).Days;
                // DateTime.MinValue is logged as 0 days instead of the span back to year 1.
                _diagnosticsLogger.Log($"Days since device called in {(_lastReportedIn == DateTime.MinValue ? 0 : numDays)}");
                // When the helper judges the last call-in recent, both the call-in request and the
                // SIM read are skipped and the test passes.
                if (_diagnosticsHelper.HasDeviceCalledInRecently(_lastReportedIn))
                {
                    var converter = new LocalDateConverter();
                    var dateCalledIn = converter.Convert(_lastReportedIn, typeof(DateTime), 'g', null);
                    _diagnosticsLogger.Log($"This device has called in within the last {DiagnosticsHelper.MaxNumberOfDaysSinceDeviceCalledIn} days on {dateCalledIn}. Not requesting call in");
                    StepCompleted();
                    return;
                }
                _diagnosticsLogger.Log($"Requesting Device call in");
                // On a failed call-in the SIM identity is still read. If it is missing, the run
                // ends at once. Otherwise it is logged, the unit is reset, and the run still ends
                // through ErrorOccurred.
                if (!await RequestCallIn(device, cancellationToken))
                {
                    DeviceSimInfo simInfo = await GetSimId(device, cancellationToken);
                    if(simInfo == null || !simInfo.HasInfo())
                    {
                        _diagnosticsLogger.Log($"The app did not receive Sim info data (IMEI, CCID, IMSI)");
                        await ErrorOccurred();
                        return;
                    }
                    _diagnosticsLogger.Log($"The device did not call in successfully. Sim ID - IMEI:{simInfo.IMEI}, CCID:{simInfo.CCID}, IMSI:{simInfo.ISMI}");
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");
                    await ResetDevice(device, cancellationToken);
                    await ErrorOccurred();
                    return;
                }
                _diagnosticsLogger.Log($"The device called in successfully");

                // After a good call-in the test passes only if the SIM identity can also be read,
                // with GetSimId's single delayed retry.
                DeviceSimInfo simInf = await GetSimId(device, cancellationToken);
                if (simInf == null || !simInf.HasInfo())
                {
                    _diagnosticsLogger.Log($"The app did not receive Sim info data (IMEI, CCID, IMSI)");
                    await ErrorOccurred();
                    return;
                }
                _diagnosticsLogger.Log($"Sim ID retrieved successfully - IMEI:{simInf.IMEI}, CCID:{simInf.CCID}, IMSI:{simInf.ISMI}");

                StepCompleted();
			}
			catch (TaskCanceledException timeOutException)
			{
				Log.Error(timeOutException, "Timed out during the diagnostics process");
				CurrentStepStatus = "";
				_progress = 0;
				ShowProgress = false;
				_nfcAdapter.Reset();
				if(Notification == null)
				{
                    ShowNotification(LocalizationService.FormatString("RunDiagnostics_Snackbar_DiagnosticsError", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
				}
			}
            catch(NfcCommuncicationException nfcCommEx)
            {
                Log.Error(nfcCommEx, "NFC Communication Error");
                _cts.Cancel();
                CurrentStepStatus = "";
                _progress = 0;
                ShowProgress = false;
                if (Notification == null)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_Diagnostics_GenericErrorNFC", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
                }
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred running diagnostics");
                _cts.Cancel();
                CurrentStepStatus = "";
                _progress = 0;
                ShowProgress = false;
                _nfcAdapter.Reset();
                if (Notification == null)
                {
                    ShowNotification(LocalizationService.FormatString("RunDiagnostics_Snackbar_DiagnosticsError", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
                }
            }
        }
        
        // Returns true if the device calls in, otherwise false
        private async Task<bool> RequestCallIn(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            // The service answers with a string compared against the RequestCallInResult values.
            // Any other value is logged exactly as it came back and counts as no call-in.
            string requestCallInResult = await _deviceService.RequestDeviceCallIn(eSeries, cancellationToken);
            if (requestCallInResult == RequestCallInResult.Success)
            {
                return true;
            }
            else if (requestCallInResult == RequestCallInResult.CallInError)
            {
                _diagnosticsLogger.Log($"The device received an error calling in.");
                return false;
            }
            else
            {
                _diagnosticsLogger.Log($"The device was unable to call in {requestCallInResult}");
                _diagnosticsLogger.Log($"An unexpected error occurred requesting a device call in");
                return false;
            }
        }

        /// <summary>
        /// Allows at most one retry in the life of this view model. An empty first read waits 60
        /// seconds and calls itself once with the flag set. An empty read with the flag already set
        /// resets the unit and returns null. So empty, wait, empty gives a reset and null, while
        /// empty, wait, full returns the second read.
        /// </summary>
        private async Task<DeviceSimInfo> GetSimId(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Get_SimId");
            DeviceSimInfo info = await _deviceService.GetDeviceSimInfo(eSeries, cancellationToken);
            if (info == null || !info.HasInfo())
            {
                if (!_hasCheckedForSimId)
                {
                    Log.Information("Unable to retrieve Sim Id info after first attempt. Wait 60 seconds and try again");
                    await Task.Delay(60000);
                    Log.Information("Attempting to get sim id again");
                    // The flag is set before the recursive call, so a failed second read takes the
                    // reset branch instead of waiting again.
                    _hasCheckedForSimId = true;
                    info = await GetSimId(eSeries, cancellationToken);
                }
                else
                {
                    Log.Information("Unable to retrieve a sim id after second attempt");
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");
                    Log.Information("Resetting device");
                    await ResetDevice(eSeries, cancellationToken);
                    info = null;
                }
            }
            return info;
        }

        /// <summary>
        /// Has one reset-and-retry, shared with RequestGNSSFix through _deviceHasBeenReset. While
        /// the flag is false, an empty read resets the unit, waits 5 seconds and reads again. Once
        /// it is set, an empty read ends the run through ErrorOccurred and null is returned.
        /// </summary>
        private async Task<DeviceCellInfo> GetCellInfo(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            var info = await _deviceService.GetCellInfo(eSeries, cancellationToken);
            if (!info.HasInfo())
            {
                if (!_deviceHasBeenReset)
                {
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");
                    await ResetDevice(eSeries, cancellationToken);
                    await Task.Delay(5000);
                    _deviceHasBeenReset = true;
                    return await GetCellInfo(eSeries, cancellationToken);
                }
                else
                {
					_diagnosticsLogger.Log("Unable to retrieve cell info after resetting the device");
                    await ErrorOccurred();
                }
                return null;
            }
            else
            {
                return info;
            }
        }

        /// <summary>
        /// Step 6: a false result from RequestGNSSFix ends the run through ErrorOccurred. Unlike
        /// the modem test, every catch here also ends the logger session as failed before clearing
        /// the display.
        /// </summary>
        private async Task TestGNSS(IESeriesNfcDevice device, CancellationToken cancellationToken)
        {
            // STEP 6A - Send a GNSS request
            CurrentStepProgress = _progress++ / _numSteps;
            CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Status_TestingGNSS");
            // Marks the page busy again in case a handler reached through an earlier step cleared
            // IsBusy.
            IsBusy = true;
            try
            {
                var testResults = await RequestGNSSFix(device, cancellationToken);
                if (!testResults)
                {
					_diagnosticsLogger.Log("Unable to obtain a GNSS fix");
                    await ErrorOccurred();
                    return;
                }
                StepCompleted();
			}
            catch (TaskCanceledException exception)
            {
                Log.Error(exception, "Timed out during the diagnostics process");
                _diagnosticsLogger.Log("NFC timeout during the diagnostics process: " + exception.Message);
				_diagnosticsLogger.EndSession(AccountId, Workspace, false);
				CurrentStepStatus = "";
				_progress = 0;
				ShowProgress = false;
				_nfcAdapter.Reset();
				if (Notification == null)
				{
                    ShowNotification(LocalizationService.FormatString("RunDiagnostics_Snackbar_DiagnosticsError", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
				}
			}
            catch(NfcCommuncicationException nfcCommEx)
            {
                _diagnosticsLogger.Log($"An NFC Error occurred when trying to get a GNSS fix");
                Log.Error(nfcCommEx, "An NFC Error occurred when trying to get a GNSS fix");
                _diagnosticsLogger.EndSession(AccountId, Workspace, false);
                _cts.Cancel();
                CurrentStepStatus = "";
                _progress = 0;
                ShowProgress = false;
                if (Notification == null)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_Diagnostics_GenericErrorNFC", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
                }
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "An error occurred running diagnostics");
                _diagnosticsLogger.Log($"An error occurred trying to get a GNSS fix: {ex.Message}");
                _diagnosticsLogger.EndSession(AccountId, Workspace, false);
                _cts.Cancel();
                CurrentStepStatus = "";
                _progress = 0;
                ShowProgress = false;
                _nfcAdapter.Reset();
                if (Notification == null)
                {
                    ShowNotification(LocalizationService.FormatString("RunDiagnostics_Snackbar_DiagnosticsError", DiagnosticsHelper.NumberOfMinutesBetweenDiagnosticsRuns));
                }
            }
        }

        /// <summary>
        /// Maps the service's GNSS status to a bool. Success gives true, and Timeout gives false
        /// with no retry. Failure, or any other status, gets a reset, a 5-second wait and a retry
        /// only while _deviceHasBeenReset is false. NFC errors from the request or the reset come
        /// back as false instead of being thrown.
        /// </summary>
        private async Task<bool> RequestGNSSFix(IESeriesNfcDevice device, CancellationToken cancellationToken)
        {
            _diagnosticsLogger.Log($"Requesting GNSS fix");
            try
            {
                var result = await _deviceService.RequestGNSSFix(device, cancellationToken);

                switch (result.Status)
                {
                    case GNSSTestStatus.Success:
                        _diagnosticsLogger.Log(
                            $"Able to obtain a GNSS fix. Coordinates are Latitude: {result.Latitude}, Longitude: {result.Longitude}");
                return true;
                    case GNSSTestStatus.Timeout:
                        _diagnosticsLogger.Log("GNSS fix request timed out");
                        return false;
                    case GNSSTestStatus.Failure:
                    default:
                        _diagnosticsLogger.Log("An error occurred obtaining a GNSS fix");
                        // If GetCellInfo, GetSimId or a failed call-in has already reset the unit,
                        // the flag is set and a Failure returns false at once.
                        if (!_deviceHasBeenReset)
                        {
                            CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");
                            await ResetDevice(device, cancellationToken);
                            await Task.Delay(5000);
                            _deviceHasBeenReset = true;
                            return await RequestGNSSFix(device, cancellationToken);
                        }

                        Log.Debug("Returning from end of RequestGNSSFix method");

                        return false;
                }
            }
            catch(NfcCommuncicationException)
            {
                _diagnosticsLogger.Log($"An NFC Error occurred when trying to get a GNSS fix");
                Log.Error("An NFC Error occurred when trying to get a GNSS fix");
                return false;
            }
        }

        /// <summary>
        /// Reads the firmware version. An empty version, or one marking a failed boot, ends the run
        /// through ErrorOccurred. A readable version is sent to the backend when the local record
        /// differs, and the step then passes. Failures of that backend update are logged and do not
        /// fail the step.
        /// </summary>
        private async Task TestFirmwareVersionAsync(IESeriesNfcDevice eSeries, CancellationToken cancellationToken)
        {
            string version = "";
            try
            {

                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Checking_FirmwareVersion");
                version = await _deviceService.RequestFirmwareVersion(eSeries, cancellationToken);
                if (!string.IsNullOrEmpty(version))
                {
                    _diagnosticsLogger.Log($"Device firmware version is " + version);
                    // Upper-casing makes the check case-insensitive: a version containing "_t"
                    // becomes "_T" and is treated as not booted into operational code.
                    if(version.ToUpper().Contains("_T"))
                    {
                        _diagnosticsLogger.Log("Device has failed to boot into operational code. Version is " + version);
                        await ErrorOccurred();
                        return;
                    }

                    try
                    {
                        // Only the locally stored record is looked up. When there is none, no
                        // backend update is sent and the step still passes.
                        var matchingDevice = _devicesRepository.GetDevice(AccountId, Workspace, _serialNumber, false);
                        if (matchingDevice != null)
                        {
                            if (matchingDevice.Data.SoftwareVersion == null || !matchingDevice.Data.SoftwareVersion.Equals(version))
                            {
                                _diagnosticsLogger.Log($"Different firmware version read from device. Attempting to update firmware version on the backend");
                                // The local object takes the new version before the API call.
                                // UpdateDeviceLocally, with NeedsUIRefresh set, is only called
                                // when the API returns a device.
                                matchingDevice.Data.SoftwareVersion = version;

                                // A single JSON Patch replace operation sets /firmwareVersion on
                                // the backend record, while the local field that holds the value
                                // is SoftwareVersion.
                                var operation = new Microsoft.AspNetCore.JsonPatch.Operations.Operation
                                {
                                    op = "replace",
                                    value = version,
                                    path = "/firmwareVersion"
                                };
                                var listOfOperations = new List<Microsoft.AspNetCore.JsonPatch.Operations.Operation>
                                {
                                    operation
                                };
                                var updatedDevice = await _devicesApiClient.UpdateDeviceAsync(AccountId, Workspace, _serialNumber, listOfOperations);
                                if(updatedDevice != null)
                                {
                                    matchingDevice.Data.NeedsUIRefresh = true;
                                    _devicesRepository.UpdateDeviceLocally(matchingDevice.Data);
                                }
                            }
                        }
                    }
                    catch(Exception ex)
                    {
                        _diagnosticsLogger.Log("An error occurred updating backend with correct firmware version");
                        Log.Error(ex, "Unable to update backend");
                    }

                    StepCompleted();
                    return;
                }
                else
                {
                    _diagnosticsLogger.Log("Did not receive a firmware version from NFC command");
                    await ErrorOccurred();
                    return;
                }              
            }
            catch (Exception ex)
            {
				_diagnosticsLogger.Log("An error occurred getting the current firmware version");
				Log.Error(ex, "An error occurred getting the current firmware version");
                await ErrorOccurred();
            }
        }

        /// <summary>
        /// An empty list is logged but not treated as an error; a failed read ends the run as a
        /// possible problem. Two files "a.bin" and "b.cfg" log as "File names on device: [a.bin], [b.cfg], ".
        /// </summary>
        private async Task TestActiveFileList(IESeriesNfcDevice eSeriesNfcDevice, CancellationToken cancellationToken)
        {
            CurrentStepProgress = _progress++ / _numSteps;
            CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Reading_File_List");
            try
            {
                // A null list would throw on Count and land in the catch below, ending the run
                // through ErrorOccurred.
                var fileNames = await _deviceService.RequestActiveFileList(eSeriesNfcDevice, cancellationToken);
                Log.Information($"Received {fileNames.Count} files");

                if (fileNames.Count > 0)
                {
                    var loggedString = "File names on device: ";
                    foreach (var name in fileNames)
                    {
                        loggedString = $"{loggedString}[{name}], ";
                    }
                    _diagnosticsLogger.Log(loggedString);
                }
                else
                {
                    _diagnosticsLogger.Log("Received no files back from file list request.");
                }
                StepCompleted();
            }
            catch (Exception ex)
            {
                _diagnosticsLogger.Log("An error occurred reading the file list");
                Log.Error(ex, "An error occurred reading the file list");
                await ErrorOccurred();
            }
        }


        /// <summary>
        /// Navigation failures are logged and swallowed. CancelProcess stays true, so later back
        /// taps do nothing.
        /// </summary>
        private async Task OnCancelConfirmed()
        {
            try
            {
                await NavigateTo_AdvancedOptionsPage();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to navigate to Replace Device page");
            }
        }


        /// <summary>
        /// Pops the current page off the given navigation stack.
        /// </summary>
        internal static async Task NavigateTo_AdvancedOptionsPage(INavigation navigation)
        {
            await navigation.PopAsync();
        }

        /// <summary>
        /// Resolves INavigation from DependencyService and forwards to the overload above.
        /// </summary>
        internal static Task NavigateTo_AdvancedOptionsPage()
        {
            return NavigateTo_AdvancedOptionsPage(DependencyService.Resolve<INavigation>());
        }

        /// <summary>
        /// Every reset goes through here so that _deviceHasBeenReset records it. The service reset
        /// is awaited first, so a reset that throws leaves the flag unchanged.
        /// </summary>
        private async Task ResetDevice(IESeriesNfcDevice device, CancellationToken cancellationToken)
        {
            await _deviceService.Reset(device, cancellationToken);
            _deviceHasBeenReset = true;
        }

        /// <summary>
        /// Builds the view model from the three per-unit values, which match the last three
        /// constructor parameters.
        /// </summary>
        public delegate RunDiagnosticsViewModel Factory(string serialNumber, string model, DateTime lastReportedIn);
    }
}
