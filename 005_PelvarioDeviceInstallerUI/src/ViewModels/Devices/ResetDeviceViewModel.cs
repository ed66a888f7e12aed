/*
 * Resets one sensor over NFC. The sensor is identified by the serial number and model the view
 * model was created with. Bindable properties report each stage of the reset. Tapping reset leads
 * to PrepareDevice, which connects to a tag, wakes the device, reads its unit info, checks a
 * magnet reading and sends the reset. It then records the reset with the devices API and in the
 * local repository, and shows a completion popup. The stages share the progress fraction, the
 * status text and the NFC adapter. Most failure paths clear the status, zero the step counter,
 * hide the progress bar and reset the adapter before they report the error. Each popup is built by
 * an overload that takes its dependencies, and a parameterless wrapper resolves those dependencies
 * from DependencyService.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Extensions;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Sensors;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Core.NFC.Enumerations.ESeries;
using Pelvario.DeviceInstaller.UI.Extensions;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// Holds the screen state for the reset workflow. State starts as PlaceOnDevice and becomes
    /// DeviceHasReset only after the device answers the reset and the reset has been logged.
    /// </summary>
    public class ResetDeviceViewModel : SensorWorkflowViewModel
    {
        /// <summary>
        /// Creates the view model from the two per-device values, the serial number and the model;
        /// whatever implements the delegate must supply every other constructor argument.
        /// </summary>
        public delegate ResetDeviceViewModel Factory(string serialNumber, string model);

        string _heading;
        string _body;
        bool _isBusy;
        ResetDeviceWorkflowState _state;
        public FormattedString _warning;
        bool _showProgress;
        bool _showNote;
        string _note;
        string _currentStepStatus;
        string _primaryButtonText;
        double _currentStepProgress;
        bool _resetSuccessful;
        string _serialNumber;
        string _model;
        /// <summary>
        /// Divisor for the progress bar; CurrentStepProgress is the number of steps started so far
        /// divided by this value.
        /// </summary>
        double _numSteps;
        /// <summary>
        /// Counts the steps started in the current run; each postfix ++ reads it and then
        /// increments it, so the bar shows the fraction before that step. The failure paths set it
        /// back to zero, so the next attempt starts from an empty bar.
        /// </summary>
        double _progress;

        /// <summary>
        /// Token of the source created at the start of each PrepareDevice run, and passed to every
        /// NFC device-service call in that run.
        /// </summary>
        CancellationToken _cancellationToken;

        readonly ILocalizationService _localizationService;
        readonly IESeriesNfcDeviceService _deviceService;
        readonly INfcAdapter _nfcAdapter;
        readonly INotificationHelper _notificationHelper;
        readonly ICommandFactory _commandFactory;
        readonly IDevicesApiClient _devicesApiClient;
        readonly IDevicesRepository _devicesRepo;
        readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;

        public string Heading
        {
            get => _heading;
            set => SetProperty(ref _heading, value);
        }

        public string Body
        {
            get => _body;
            set => SetProperty(ref _body, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public ResetDeviceWorkflowState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public FormattedString Warning
        {
            get => _warning;
            set => SetProperty(ref _warning, value);
        }

        public bool ShowProgress
        {
            get => _showProgress;
            set => SetProperty(ref _showProgress, value);
        }

        public bool ShowNote
        {
            get => _showNote;
            set => SetProperty(ref _showNote, value);
        }

        public string Note
        {
            get => _note;
            set => SetProperty(ref _note, value);
        }

        public string CurrentStepStatus
        {
            get => _currentStepStatus;
            set => SetProperty(ref _currentStepStatus, value);
        }

        public string PrimaryButtonText
        {
            get => _primaryButtonText;
            set => SetProperty(ref _primaryButtonText, value);
        }

        public double CurrentStepProgress
        {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }

        public bool ResetSuccessful
        {
            get => _resetSuccessful;
            set => SetProperty(ref _resetSuccessful, value);
        }

        /// <summary>
        /// Assigned in the constructor before CreateWarningString runs, because that method copies
        /// it into the tap recognizer of the support address.
        /// </summary>
        public ICommand EmailCommand;

        public ICommand ResetTappedCommand { get; set; }

        /// <summary>
        /// Read once from preferences at construction, as Workspace is; both key the API reset log
        /// and the local device lookup.
        /// </summary>
        protected int AccountId { get; }

        protected string Workspace { get; }

        public ResetDeviceViewModel(
            ILocalizationService localizationService,
            ISnackbar.Factory snackbarFactory,
            ICommandFactory commandFactory,
            string serialNumber,
            string model,
            IESeriesNfcDeviceService deviceService,
            INfcAdapter nfcAdapter,
            INotificationHelper notificationHelper,
            IPreferences preferences,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IDevicesApiClient devicesApiClient,
            IDevicesRepository devicesRepository
            ) : base(localizationService, snackbarFactory, commandFactory)
        {
            _serialNumber = serialNumber;
            _model = model;
            _localizationService = localizationService;
            _deviceService = deviceService;
            _nfcAdapter = nfcAdapter;
            _commandFactory = commandFactory;
            _notificationHelper = notificationHelper;
            _devicesApiClient = devicesApiClient;
            _devicesRepo = devicesRepository;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            // These commands must exist before CreateWarningString runs below, because the link
            // span stores the value EmailCommand has when the span is built; a null there would
            // leave the address with no command.
            EmailCommand = _commandFactory.Create(EmailTapped);
            ResetTappedCommand = _commandFactory.Create(ResetTapped);
            State = ResetDeviceWorkflowState.PlaceOnDevice;
            Heading = localizationService.FormatString("Reset_Heading", _serialNumber);
            Body = localizationService.FormatString("Reset_Body_PrepareDevice", _serialNumber);

            // BogieIQ and WagonIQ models get their own note text; every other model gets the
            // general note.
            if (!UnitInfo.Models.IsBogieIQ(model) && !UnitInfo.Models.IsWagonIQ(model))
            {
                Note = localizationService.GetString("Reset_Device_Note");
            }
            else
            {
                Note = localizationService.GetString("Reset_Device_Note_BIQ");
            }

            Warning = CreateWarningString();
            ShowProgress = false;
            ShowNote = true;
            PrimaryButtonText = _localizationService.GetString("Reset_Button");
            IsBusy = false;
            CurrentStepProgress = 0;
            // Four steps: searching, waking, reading unit info and resetting. On success a fifth
            // increment brings the bar to 4 / 4 = 1.0.
            _numSteps = 4.0;
            _progress = 0.0;
        }

        /// <summary>
        /// Builds the warning from these spans in order: a red bold lead-in, the first body text, a
        /// blue support-address span that runs EmailCommand on a single tap, and a closing period.
        /// </summary>
        FormattedString CreateWarningString()
        {
            var textArray = new FormattedString
            {
                Spans =
                {
                    new Span
                    {
                        TextColor = Color.Red,
                        FontAttributes = FontAttributes.Bold,
                        Text = _localizationService.GetString("Reset_Device_Warning")
                    },
                    new Span { Text = _localizationService.GetString("Reset_Device_Warning_Body1")}
                }
            };
            // The same localized string is the link text here and the recipient in EmailTapped, so
            // it has to be a usable mail address.
            var link = new Span{ TextColor = Color.Blue, Text = _localizationService.GetString("Reset_Device_Warning_SupportEmail") };
            link.GestureRecognizers.Add(new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1,
                Command = EmailCommand
            });
            textArray.Spans.Add(link);
            textArray.Spans.Add(new Span { Text = "."});

            return textArray;
        }

        /// <summary>
        /// Opens the platform mail composer with only the recipient filled in; subject and body are
        /// left unset.
        /// </summary>
        async Task EmailTapped()
        {
            await Email.ComposeAsync(new EmailMessage
            {
                To = new List<string>
                {
                    _localizationService.GetString("Reset_Device_Warning_SupportEmail")
                }
            });
        }

        /// <summary>
        /// Resolves the popup services from DependencyService and hands them to the overload below,
        /// which does the work. The other ShowPopup and ShowAlert wrappers follow the same pattern.
        /// </summary>
        internal Task ShowPopup_ActivateDevice() => ShowPopup_ActivateDevice(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<ImagePopupPage.Factory>()
            );

        internal async Task ShowPopup_ActivateDevice(
                IPopupNavigation popupNavigation,
                ILocalizationService localizationService,
                ImagePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Heading");
            popup.Body = localizationService.GetString("DeviceDetail_Popup_ActivateDevice_Body");
            // The comparison is exact and case-sensitive, so only the model string "E5" gets the
            // E5 image; any other model, including "e5", gets the E4 image.
            popup.Image = _model.Equals("E5") ? "e5_activation" : "e4_activation";
            popup.ConfirmButton = localizationService.GetString("Button_Okay");
            popup.CancelButton = string.Empty;
            // Tapping Okay runs GoBack, which moves State to MagnetIsPresent.
            popup.OkayCommand = new Command(GoBack);

            await popupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// Runs when the activation popup's Okay button is tapped, not when the popup is shown.
        /// </summary>
        void GoBack()
        {
            State = ResetDeviceWorkflowState.MagnetIsPresent;
        }

        internal Task ShowAlert_BatteryReplacement()
            => ShowAlert_BatteryReplacement(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<SimplePopupPage.Factory>()
            );

        internal async Task ShowAlert_BatteryReplacement(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("ResetDevice_Alert_Battery_Title");
            // The serial number is formatted into the body, so the message names the device that
            // needs a battery.
            popup.Body = localizationService.FormatString("ResetDevice_Alert_Battery_Body", _serialNumber);
            popup.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(popup);
        }

        internal Task ShowPopup_ResetComplete()
            => ShowPopup_ResetComplete(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<SimplePopupPage.Factory>()
            );

        internal async Task ShowPopup_ResetComplete(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("Reset_Device_CompleteDialog_Heading");
            // No button text is set on this popup, unlike the battery alert.
            popup.Body = localizationService.FormatString("ResetDevice_Reset_Complete", _serialNumber);

            await popupNavigation.PushAsync(popup);
        }

        internal Task ShowPopup_ResetFailed()
            => ShowPopup_ResetFailed(
                DependencyService.Resolve<IPopupNavigation>(),
                DependencyService.Resolve<ILocalizationService>(),
                DependencyService.Resolve<SimplePopupPage.Factory>()
            );

        internal async Task ShowPopup_ResetFailed(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("Reset_Device_FailedDialog_Heading");
            // Formatted with no arguments, so this text carries no serial number.
            popup.Body = localizationService.FormatString("ResetDevice_Reset_Failed");

            await popupNavigation.PushAsync(popup);
        }

        /// <summary>
        /// Shows the progress bar and hides the note before the run starts. Once a run gets past
        /// the NFC availability check, the finally block in PrepareDevice hides the bar again.
        /// </summary>
        async Task ResetTapped()
        {
            ShowProgress = true;
            ShowNote = false;

            await PrepareDevice();
        }

        /// <summary>
        /// Called from the wake failure path when the system file still verifies. After the alert
        /// it clears the status, zeroes the step counter, hides the bar and resets the adapter, so
        /// the user can try again.
        /// </summary>
        async Task ShowBatteryDeadAlert()
        {
            await ShowAlert_BatteryReplacement();
            CurrentStepStatus = string.Empty;
            _progress = 0;
            ShowProgress = false;
            _nfcAdapter.Reset();
        }

        /// <summary>
        /// Runs the whole reset in order: connect, wake, check that the unit is resettable and has
        /// the expected serial, check the magnet, reset, then log. Each stage sets
        /// CurrentStepStatus, and most stages also advance the progress fraction. An exception at
        /// any stage goes to one of the outer catch blocks according to its type. For every run
        /// that reaches the try, the finally block clears IsBusy.
        /// </summary>
        async Task PrepareDevice()
        {
            var cancellationTokenSource = new CancellationTokenSource();
            _cancellationToken = cancellationTokenSource.Token;

            // Returns before the try, so on this path IsBusy is never set, the finally block does
            // not run and State stays as it was.
            if (!_nfcAdapter.IsAvailable())
            {
                Log.Error("NFC is not availble or enabled");
                await _notificationHelper.ShowNFCUnavailableError();
                return;
            }

            // Clear the notification
            DismissNotification();

            // Saved so the catch blocks and the finally block can put State back if a run fails
            // part way through.
            var previousState = State;

            try
            {
                IsBusy = true;
                // Postfix increment: this first read gives 0 / 4 = 0. The next three stages give
                // 0.25, 0.5 and 0.75, and a logged reset gives 1.0.
                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                // Waits for a tag and connects. A TaskCanceledException thrown here goes straight
                // to the outer TaskCanceledException handler.
                var device = await _nfcAdapter.FindAndConnect(_cancellationToken);
                // The unit's messaging version (BogieIQ/WagonIQ V2, others V1) before its device is made.
                ESeriesParserFactory.SetVersion(UnitInfo.Models.GetMessagingVersion(_model));
                var eSeries = _eSeriesNfcDeviceFactory(device);

                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                try
                {
                    // Any exception from activation, including a cancellation, lands in the catch
                    // below. Only an NfcCommuncicationException gets the serial and battery
                    // checks. Any failure those checks do not settle is rethrown as a new
                    // NfcCommuncicationException for the outer handler.
                    var activated = await _deviceService.EnsureActivated(eSeries, _cancellationToken);
                    if (!activated)
                    {
                        Log.Error("Unable to wake after trying Ndef device");
                        throw new NfcCommuncicationException("Unable to wake device");
                    }
                }
                catch (Exception e)
                {
                    if (e is NfcCommuncicationException)
                    {
                        // Reads the tag's NDEF info to tell a wrong device apart from one that
                        // will not wake.
                        var systemInfo = eSeries.ReadNDefInfo();
                        // An empty serial from the tag does not count as a mismatch and falls
                        // through to the system file check. Example: if "A1" is expected and the
                        // tag reports "B2", the snackbar names both serials and the run stops; if
                        // the tag reports "", the battery check runs instead.
                        if (!string.IsNullOrEmpty(systemInfo.SerialNumber) && !_serialNumber.Equals(systemInfo.SerialNumber))
                        {
                            ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", systemInfo.SerialNumber, _serialNumber));
                            throw new UnexpectedNfcConnectionException("Connected to unexpected device (" + systemInfo.SerialNumber + ")");
                        }
                        else
                        {
                            // Battery is dead
                            if (eSeries.VerifySystemFile())
                            {
                                // The finally block still runs after this return; it clears IsBusy
                                // and restores State.
                                await ShowBatteryDeadAlert();
                                return;
                            }
                        }
                    }

                    // Reached for a wake failure that is not an NFC exception, or for an NFC one
                    // where the serial matched and the system file did not verify.
                    Log.Error("Unable to wake device");
                    CurrentStepStatus = string.Empty;
                    _progress = 0;
                    ShowProgress = false;
                    _nfcAdapter.Reset();
                    throw new NfcCommuncicationException("Unable to wake device");
                }

                CurrentStepProgress = _progress++ / _numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(eSeries, _cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                }

                // The model is checked before the serial, so when both are wrong the device-type
                // snackbar is the one shown.
                if (!UnitInfo.Models.IsResettable(unitInfo.Model))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_DeviceReset"));
                    throw new UnexpectedNfcConnectionException("Connected to unexpected device type (" + unitInfo.Model + ")");
                }
                // Compares ordinally and case-sensitively with the serial this view model was
                // created for.
                if (unitInfo.SerialNumber != _serialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, _serialNumber));
                    throw new UnexpectedNfcConnectionException("Connected to unexpected device (" + unitInfo.SerialNumber + ")");
                }
                // The magnet check stops the run only when the first reading is an OpenClose
                // reading whose Value is true. Every exception inside the check, including the two
                // thrown for an unknown status, is caught below, and the reset goes ahead.
                Log.Information("Checking if a magnet is present");
                CurrentStepStatus = LocalizationService.GetString("RunDiagnostics_Checking_Device_IsActivated");
                try
                {
                    // Passes the device identifier from the unit info that passed the checks
                    // above; only the first reading returned is examined.
                    var proximityData = (await _deviceService.GetProximityData(eSeries, unitInfo?.DeviceIdentifier, _cancellationToken)).ToList();
                    if (proximityData != null && proximityData.Count > 0)
                    {
                        if (proximityData.FirstOrDefault() is SensorReading.OpenClose data)
                        {
                            // A true value shows the activation popup, then clears the status,
                            // counter, bar and adapter, and ends the run without resetting the
                            // device.
                            if (data.Value)
                            {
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
                            throw new NfcCommuncicationException("Unable to determine magnet status");
                        }
                    }
                    else
                    {
                        throw new NfcCommuncicationException("Unable to determine magnet status");
                    }
                }
                catch (NfcCommuncicationException ex1)
                {
                    // The error is only logged; control falls through to the reset step.
                    Log.Error(ex1, "NFC error checking for magnet");
                }
                catch (Exception ex2)
                {
                    Log.Error(ex2, "Something happened checking for magnet");
                }

                CurrentStepProgress = _progress++ / _numSteps;

                CurrentStepStatus = LocalizationService.GetString("Reset_Device_Resetting_Device");

                try
                {
                    // Fires once, four seconds after the reset starts, to swap in the in-progress
                    // text; returning false stops the timer from repeating.
                    Device.StartTimer(new TimeSpan(0, 0, 4), () =>
                    {
                        CurrentStepStatus = LocalizationService.GetString("Reset_Device_Resetting_InProgress");
                        return false;
                    });
                    // A null response becomes an NfcCommuncicationException. The catch for this
                    // block handles it with the reset error snackbar, not the outer NFC handler.
                    var e = await _deviceService.Reset(eSeries, _cancellationToken);

                    if (e == null)
                        throw new NfcCommuncicationException("Did not receive a response from the device after the reset");

                    try
                    {
                        Log.Information("Logging reset");
                        // Captured before the API call, so the local LastResetDate is the UTC time
                        // when logging started.
                        var resetLogDate = DateTime.UtcNow;
                        // Passes a default token, so this call is not tied to the run's
                        // cancellation token.
                        await _devicesApiClient.LogDeviceResetAsync(AccountId, Workspace, _serialNumber, default(CancellationToken));

                        // Log the reset date locally
                        var sensorResource = _devicesRepo.GetDevice(AccountId, Workspace, _serialNumber);
                        // If the device is not in the local repository, only the server log
                        // records the reset.
                        if (sensorResource != null)
                        {
                            sensorResource.Data.LastResetDate = resetLogDate;
                            _devicesRepo.UpdateDeviceLocally(sensorResource.Data);
                        }

                        // Fifth increment: 4 / 4 = 1.0, a full bar.
                        CurrentStepProgress = _progress++ / _numSteps;
                        await ShowPopup_ResetComplete();
                        // This is the only place State becomes DeviceHasReset, which the finally
                        // block keeps instead of restoring the earlier state.
                        State = ResetDeviceWorkflowState.DeviceHasReset;
                        ResetSuccessful = true;
                    }
                    catch (Exception ex3)
                    {
                        // Any failure in the logging call, the local update or the completion
                        // popup lands here after the device has already answered the reset, and
                        // the user sees the reset-failed popup.
                        Log.Error(ex3, $"Error logging reset.");
                        CurrentStepStatus = string.Empty;
                        _progress = 0;
                        ShowProgress = false;
                        _nfcAdapter.Reset();
                        await ShowPopup_ResetFailed();
                    }
                }
                catch (Exception ex4)
                {
                    // Errors from the reset call, including the null-response case, end here and
                    // do not reach the outer handlers.
                    Log.Error(ex4, "Reset Failed...");
                    CurrentStepStatus = string.Empty;
                    _progress = 0;
                    ShowProgress = false;
                    _nfcAdapter.Reset();

                    // Checked so that a notification already set earlier in this run is not
                    // replaced by the generic snackbar.
                    if (Notification == null)
                    {
                        ShowNotification(LocalizationService.GetString("ResetDevice_Snackbar_Error"));
                    }
                }
            }
            catch (TaskCanceledException ex5)
            {
                Log.Error(ex5, "Timed out during the device reset process");
                // State is restored here and again in finally; either way, a cancelled run leaves
                // State as it was before the run.
                State = previousState;
                CurrentStepStatus = string.Empty;
                _progress = 0;
                ShowProgress = false;
                _nfcAdapter.Reset();

                if (Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("ResetDevice_Snackbar_Error"));
                }
            }
            catch (NfcCommuncicationException ex6)
            {
                // Receives wake failures and other NFC errors raised outside the inner handlers.
                // Unlike the other catch blocks, this one resets the adapter after the snackbar.
                Log.Error(ex6, "NFC Communication Error");

                State = previousState;
                CurrentStepStatus = string.Empty;
                _progress = 0;
                ShowProgress = false;

                if (Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                }

                _nfcAdapter.Reset();
            }
            catch (Exception ex7)
            {
                // Catches anything the handlers above do not. It logs and tidies up but adds no
                // snackbar of its own.
                Log.Error(ex7, "Unable to configure sensor");
                State = previousState;
                CurrentStepStatus = string.Empty;
                _progress = 0;
                ShowProgress = false;
                _nfcAdapter.Reset();
            }
            finally
            {
                IsBusy = false;
                ShowProgress = false;
                // Runs on every exit, including the early returns and the success path. State is
                // back to its value from before the try when this method returns, unless the
                // reset succeeded and State is DeviceHasReset.
                if (State != ResetDeviceWorkflowState.DeviceHasReset)
                    State = previousState;
            }
        }
    }
}
