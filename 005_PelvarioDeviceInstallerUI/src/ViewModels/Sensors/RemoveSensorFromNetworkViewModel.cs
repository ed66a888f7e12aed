/*
 * Runs a three-step NFC workflow for removing a sensor from a device's network, with one command
 * per step. FindSensor reads the tapped sensor and checks its model and serial number, then stores
 * its model and MAC address. ConfigureDevice reads the device and deletes the ACL entry for that
 * stored MAC address. DeactivateSensor writes placeholder network settings to the sensor,
 * deactivates it and removes it from the cloud account. All three commands share the same pattern:
 * a linked timeout token, step progress, a move back to the previous State on failure, and a
 * generic snackbar when no more specific message was shown.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Services;
using Rg.Plugins.Popup.Contracts;
using INfcAdapter = Pelvario.DeviceInstaller.Services.NFC.INfcAdapter;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors
{
    /// <summary>
    /// Walks the UI through FindingSensor, FoundSensor, ConfiguringDevice, ConfiguredDevice and
    /// DeactivatingSensor. Heading, Body, State and progress are updated as each command runs.
    /// </summary>
    public class RemoveSensorFromNetworkViewModel : SensorWorkflowViewModel
    {
        /// <summary>
        /// Each command sets this to its own working state at the start. On success it moves
        /// forward, and on any caught failure it goes back to the value saved on entry.
        /// </summary>
        private RemoveSensorWorkflowState _state;

        private string _sensorModel;
        /// <summary>
        /// Stays null until OnFindSensor succeeds. The ACL deletions in OnConfigureDevice and in
        /// the removal fallback of OnFindSensor read it, so the find step has to come first.
        /// </summary>
        private byte[] _sensorMacAddress;

        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly IESeriesNfcSensorService _sensorService;
        private readonly IToast.Factory _toastFactory;
        private readonly IDevicesApiClient _deviceApiClient;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationHelper _notificationHelper;
        private readonly ConfirmPopupPage.Factory _confirmPopupPageFactory;

        /// <summary>
        /// Read once from preferences at construction. RemoveSensorAsync receives it as a string,
        /// together with Workspace.
        /// </summary>
        protected int AccountId { get; }
        protected string Workspace { get; }

        /// <summary>
        /// When a failed command ends with State still equal to the value it saved on entry, the
        /// generic error check at the end of that command fires.
        /// </summary>
        public RemoveSensorWorkflowState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public string DeviceSerialNumber { get; }
        public string SensorSerialNumber { get; }

        public string SensorModel
        {
            get => _sensorModel;
            private set => SetProperty(ref _sensorModel, value);
        }

        public byte[] SensorMacAddress
        {
            get => _sensorMacAddress;
            private set => SetProperty(ref _sensorMacAddress, value);
        }

        private string _heading;

        public string Heading
        {
            get => _heading;
            private set => SetProperty(ref _heading, value);
        }

        private string _body;

        public string Body
        {
            get => _body;
            private set => SetProperty(ref _body, value);
        }

        private bool _isBusy;

        /// <summary>
        /// Each command sets this to true inside its try block, and the finally block clears it, so
        /// it goes back to false even when a step throws.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        public ICommand FindSensor { get; }
        public ICommand ConfigureDevice { get; }
        public ICommand DeactivateSensor { get; }

        private string _currentStepStatus;

        /// <summary>
        /// Each change is also logged. Setting it to null at the start of a command logs an empty
        /// step.
        /// </summary>
        public string CurrentStepStatus
        {
            get => _currentStepStatus;
            private set
            {
                SetProperty(ref _currentStepStatus, value);
                Serilog.Log.Information("Step: " + value);
            }
        }

        private double _currentStepProgress;

        /// <summary>
        /// A fraction from 0 up to, but not including, 1. Each step sets it before that step's work
        /// runs.
        /// </summary>
        public double CurrentStepProgress
        {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }

        /// <summary>
        /// The caller supplies the two serial numbers. Everything else is a service that the three
        /// commands share.
        /// </summary>
        public RemoveSensorFromNetworkViewModel(
            ILocalizationService localizationService,
            ISnackbar.Factory snackbarFactory,
            ICommandFactory commandFactory,
            INfcAdapter nfcAdapter,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IESeriesNfcDeviceService deviceService,
            IESeriesNfcSensorService sensorService,
            IDevicesApiClient devicesApiClient,
            IToast.Factory toastFactory,
            string deviceSerialNumber,
            string sensorSerialNumber,
            INotificationHelper notificationHelper,
            IPreferences preferences,
            ConfirmPopupPage.Factory confirmPopupPageFactory)
            : base(localizationService, snackbarFactory, commandFactory)
        {
            // Sensor networks are E-series units and WSN sensors, which speak V1, whatever unit was read before.
            ESeriesParserFactory.SetVersion(1);
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _sensorService = sensorService;
            _toastFactory = toastFactory;
            _deviceApiClient = devicesApiClient;
            _localizationService = localizationService;
            _notificationHelper = notificationHelper;
            _confirmPopupPageFactory = confirmPopupPageFactory;

            DeviceSerialNumber = deviceSerialNumber;
            SensorSerialNumber = sensorSerialNumber;

            // Account and workspace come from a snapshot of the preferences taken here. Changes
            // made to them later don't reach this instance.
            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            FindSensor = commandFactory.Create(OnFindSensor);
            ConfigureDevice = commandFactory.Create(OnConfigureDevice);
            DeactivateSensor = commandFactory.Create(OnDeactivateSensor);

            // The first screen asks the user to tap the sensor. OnFindSensor replaces this text
            // once the sensor has been read.
            Heading = localizationService.FormatString("RemoveSensor_Heading_FindSensor", sensorSerialNumber);
            Body = localizationService.FormatString("RemoveSensor_Body_FindSensor", sensorSerialNumber);
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Connectivity alerts are only shown while this page is visible. OnDisappearing
            // switches them off again.
            ShouldShowNetworkConnectivityAlerts = true;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            ShouldShowNetworkConnectivityAlerts = false;
        }

        /// <summary>
        /// Builds a localized yes/no confirmation popup, shows it through the popup navigation and
        /// waits for the user's answer.
        /// </summary>
        internal static async Task<bool> ConfirmSensorRemoval(IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            ConfirmPopupPage.Factory confirmPopupFactory)
        {
            var popup = confirmPopupFactory();
            popup.Heading = localizationService.GetString("RemoveSensor_Confirm_Removal_Header");
            popup.Body = localizationService.GetString("RemoveSensor_Confirm_Removal_Body");
            popup.ConfirmButton = localizationService.GetString("AddSensor_Popup_Discard_Button_Yes");
            popup.CancelButton = localizationService.GetString("AddSensor_Popup_Discard_Button_No");

            await popupNavigation.PushAsync(popup);

            // The push only shows the popup. The bool result comes from the popup's Task, which
            // completes when the user presses one of its buttons, and true leads to removal in the
            // caller.
            return await popup.Task;
        }

        /// <summary>
        /// Resolves the three dependencies from the Xamarin.Forms DependencyService, so a static
        /// context can call it without any injected services.
        /// </summary>
        internal static Task<bool> ConfirmSensorRemoval()
        {
            return ConfirmSensorRemoval(
                Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
                Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
                Xamarin.Forms.DependencyService.Resolve<ConfirmPopupPage.Factory>());
        }

        private async Task OnFindSensor(CancellationToken cancellationToken)
        {
            // The divisor is a double, so the int counter is divided in floating point. The four
            // steps show 0, 0.25, 0.5 and 0.75.
            double numSteps = 4;
            var progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();
            var previousState = State;

            State = RemoveSensorWorkflowState.FindingSensor;

            // The linked source cancels as soon as any one of three things happens: the caller's
            // token, this 30-second timer, or the workflow-wide WorkflowCancellationToken.
            var cancelationSource = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                cancelationSource.Token,
                WorkflowCancellationToken);

            // Every later NFC call receives the linked token, so the timeout and the workflow
            // cancellation reach them as well.
            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForSensor");

                // This branch restores the state and returns before the catch blocks. That skips
                // the generic snackbar at the end, so only the NFC-unavailable message is shown.
                if (!_nfcAdapter.IsAvailable())
                {
                    Serilog.Log.Error("NFC is not availble or enabled");
                    State = previousState;
                    await _notificationHelper.ShowNFCUnavailableError();
                    return;
                }

                var chipProxy = await _nfcAdapter.FindAndConnect(cancellationToken);

                // The raw chip connection is wrapped so that the sensor and device services can
                // issue E-series commands over it.
                var eSeries = _eSeriesNfcDeviceFactory(chipProxy);

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingSensorInfo");

                UnitInfo unitInfo = null;

                try
                {
                    unitInfo = await _sensorService.GetUnitInfo(eSeries, cancellationToken);
                    // The message is shown before the exception is thrown, so the generic check at
                    // the end finds a Notification already present and doesn't replace it.
                    if (unitInfo == null)
                    {
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));

                        throw new UnexpectedNfcConnectionException("Unable to retrieve unit info");
                    }
                }
                catch (NfcCommuncicationException ex)
                {
                    // If we're able to reconnect, but the get unit info still fails, assume the sensor
                    // has been removed.
                    if (eSeries.VerifySystemFile())
                    {
                        Serilog.Log.Error("Unable to read unit data for sensor", ex);

                        // This is the fallback for a tag whose system file still verifies but
                        // whose unit info can't be read. Once the user confirms, it deletes the
                        // ACL entry through the chip that is connected now and removes the sensor
                        // from the cloud, without the model or serial number checks below.
                        if (await ConfirmSensorRemoval())
                        {
                            CurrentStepProgress = progress++ / numSteps;
                            CurrentStepStatus = LocalizationService.GetString("Sensors_Status_RemovingSensor");

                            // On this path the MAC address comes from an earlier successful find.
                            // This pass hasn't reached the MAC read further down.
                            if (!await _deviceService.DeleteAclEntry(eSeries, SensorMacAddress, cancellationToken))
                            {
                                throw new NfcCommuncicationException("Unable to delete ACL entry");
                            }

                            try
                            {
                                // Here a failure in the cloud removal is only logged. The NFC
                                // removal has already happened and the method returns either way.
                                await _deviceApiClient.RemoveSensorAsync(
                                    SensorSerialNumber,
                                    AccountId.ToString(),
                                    Workspace);
                            }
                            catch (Exception exception)
                            {
                                Serilog.Log.Error(exception, "Unable to remove sensor from the cloud");
                            }

                            // Both returns leave the try block. The finally block still clears
                            // IsBusy, but the generic error check after it is skipped.
                            return;
                        }
                        else
                        {
                            Serilog.Log.Information("User has chosen not to have the sensor removed");
                            return;
                        }
                    }
                }

                // Rejects any tapped unit whose model isn't a sensor model, for example the device
                // itself. A mismatch gets its own snackbar text.
                if (!UnitInfo.Models.IsSensor(unitInfo.Model))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel"));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device type (" + unitInfo.Model + ")");
                }

                // Catches a tap on a different sensor. The message names both the serial number
                // that was read and the one expected.
                if (unitInfo.SerialNumber != SensorSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString(
                        "Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, SensorSerialNumber));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device (" + unitInfo.SerialNumber + ")");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingSensor");

                // The sensor must be awake before its MAC address can be read in the next step.
                if (!await _sensorService.EnsureActivated(eSeries, cancellationToken))
                {
                    throw new NfcCommuncicationException("Unable to wake sensor");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingMacAddress");

                // Record the unit serial number and MAC address for subsequent device provisioning.
                var macAddress = await _sensorService.GetMacAddress(eSeries, cancellationToken);

                // A null or zero-length MAC address counts as a communication failure. It would be
                // useless for the ACL deletion in OnConfigureDevice.
                if (macAddress == null || !macAddress.Any())
                {
                    throw new NfcCommuncicationException("Unable to retrieve MAC address");
                }

                // Model and MAC are stored only after every check has passed. A failed attempt
                // leaves the values from the previous successful find untouched.
                SensorModel = unitInfo.Model;
                SensorMacAddress = macAddress;

                Heading = _localizationService.FormatString("RemoveSensor_Heading_ConfigureDevice", SensorSerialNumber, DeviceSerialNumber);
                Body = _localizationService.FormatString("RemoveSensor_Body_ConfigureDevice", DeviceSerialNumber);

                // This is the only point where OnFindSensor reaches FoundSensor. The heading and
                // body have already switched to ask the user to tap the device.
                State = RemoveSensorWorkflowState.FoundSensor;
            }
            catch (TaskCanceledException ex)
            {
                // The timeout, caller cancellation and workflow cancellation can all end up here.
                // Resetting the adapter and cancelling the linked source stop any NFC work still
                // waiting on the token.
                Serilog.Log.Error(ex, "Timed out trying to find sensor");

                State = previousState;
                _nfcAdapter.Reset();
                cts.Cancel();
            }
            catch (NfcCommuncicationException ex)
            {
                Serilog.Log.Error(ex, "NFC Communication Error");

                State = previousState;
                cts.Cancel();

                // A message shown earlier, for example for a wrong model or serial number, is
                // kept. Only when there is none does this show the NFC-specific error.
                if (Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                }

                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Unable to find sensor");

                State = previousState;
                _nfcAdapter.Reset();
                cts.Cancel();
            }
            finally
            {
                IsBusy = false;
            }

            // This runs after every failure that wasn't already explained. The state was restored,
            // so it equals previousState, and if no snackbar is showing the generic error appears.
            if (State == previousState && Notification == null)
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        private async Task OnConfigureDevice(CancellationToken cancellationToken)
        {
            double numSteps = 4;
            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();
            var previousState = State;

            State = RemoveSensorWorkflowState.ConfiguringDevice;

            // Configuring the device gets 120 seconds rather than the 30 used for finding the
            // sensor, and it is linked to the same two external tokens.
            var cancelationSource = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                cancelationSource.Token,
                WorkflowCancellationToken);

            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                var chipProxy = await _nfcAdapter.FindAndConnect(cancellationToken);

                var eSeries = _eSeriesNfcDeviceFactory(chipProxy);

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                // This time the read goes through the device service, because the unit tapped here
                // should be the device, not the sensor.
                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                }

                // Ensure device model is not a sensor
                if (!UnitInfo.Models.IsDevice(unitInfo.Model))
                {
                    // The model must be a device model. Tapping the sensor again by mistake ends
                    // up here with a device-specific message.
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device type (" + unitInfo.Model + ")");
                }

                // This guards against configuring a different device from the one the workflow
                // started with.
                if (unitInfo.SerialNumber != DeviceSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString(
                        "Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, DeviceSerialNumber));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device (" + unitInfo.SerialNumber + ")");
                }

                // In case the initial step to find the device was a long while ago,
                // ensure the device is awake
                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                if (!await _deviceService.EnsureActivated(eSeries, cancellationToken))
                {
                    throw new NfcCommuncicationException("Unable to wake device");
                }

                CurrentStepProgress = progress++ / numSteps;
                // The ACL entry is chosen by the SensorMacAddress that OnFindSensor recorded, so
                // this step depends on that command having succeeded first.
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_RemovingSensor");

                // Delete the ACL entry
                if (!await _deviceService.DeleteAclEntry(eSeries, SensorMacAddress, cancellationToken))
                {
                    throw new NfcCommuncicationException("Unable to delete ACL entry");
                }

                Heading = _localizationService.FormatString("RemoveSensor_Heading_DeactivateSensor", SensorSerialNumber, DeviceSerialNumber);

                // Only the heading changes here. The body set during the find step is left as it
                // is.
                State = RemoveSensorWorkflowState.ConfiguredDevice;
            }
            catch (TaskCanceledException ex)
            {
                Serilog.Log.Error(ex, "Timed out trying to configure sensor");

                State = previousState;
                cts.Cancel();
            }
            catch (NfcCommuncicationException ex)
            {
                Serilog.Log.Error(ex, "NFC Communication Error");

                State = previousState;
                cts.Cancel();

                if (Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                }

                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Unable to configure device");

                State = previousState;
                cts.Cancel();
            }
            finally
            {
                IsBusy = false;
            }

            if (State == previousState && Notification == null)
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        private async Task OnDeactivateSensor(CancellationToken cancellationToken)
        {
            // Five steps, so progress goes 0, 0.2, 0.4, 0.6 and 0.8 before each piece of work.
            double numSteps = 5;
            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();
            var previousState = State;

            State = RemoveSensorWorkflowState.DeactivatingSensor;

            var cancelationSource = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                cancelationSource.Token,
                WorkflowCancellationToken);

            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForSensor");

                var chipProxy = await _nfcAdapter.FindAndConnect(cancellationToken);

                var eSeries = _eSeriesNfcDeviceFactory(chipProxy);

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _sensorService.GetUnitInfo(eSeries, cancellationToken);

                // Ensure what we found is really a sensor
                if (unitInfo == null)
                {
                    throw new NfcCommuncicationException("Unable to retrieve unit info");
                }

                if (!UnitInfo.Models.IsSensor(unitInfo.Model))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel"));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device type (" + unitInfo.Model + ")");
                }

                if (unitInfo.SerialNumber != SensorSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString(
                        "Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, SensorSerialNumber));

                    throw new UnexpectedNfcConnectionException("Connected to unexpected device (" + unitInfo.SerialNumber + ")");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_RemovingSensor");

                // The network settings are overwritten before deactivation. If the sensor rejects
                // them, this counts as an NFC failure and deactivation is never attempted.
                if (!await _sensorService.SetMoteNetworkInfo(
                    eSeries,
                    new MoteNetworkInfo
                    {
                        // Use a default network ID. It doesn't matter since we are deactivating, but
                        // the system expects this to be an 802.15.4 address.
                        NetworkId = 2345,

                        // Use a dummy key that is 16 bytes to make the system happy
                        JoinKey = Convert.FromBase64String("QW1zdGVkRGlnaXRhbFNvbA==")
                    },
                    cancellationToken))
                {
                    throw new NfcCommuncicationException("Unable to set mote network info");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_Deactivating");

                // Deactivation runs only after the new network settings have been accepted. A
                // false result is handled like any other NFC failure.
                if (!await _sensorService.EnsureDeactivated(eSeries, cancellationToken))
                {
                    throw new NfcCommuncicationException("Unable to deactivate sensor");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_RemovingSensor");

                // Unlike the fallback in OnFindSensor, a failure here isn't caught locally. It
                // reaches the general catch, which restores the previous state even though the
                // sensor has already been deactivated.
                await _deviceApiClient.RemoveSensorAsync(
                    SensorSerialNumber,
                    AccountId.ToString(),
                    Workspace);

                // On success the workflow ends through the base class's OnComplete instead of a
                // new State value, so the generic error check below doesn't fire.
                OnComplete();
            }
            catch (TaskCanceledException ex)
            {
                Serilog.Log.Error(ex, "Timed out trying to configure sensor");

                State = previousState;
                cts.Cancel();
            }
            catch (NfcCommuncicationException ex)
            {
                Serilog.Log.Error(ex, "NFC Communication Error");

                State = previousState;
                cts.Cancel();

                if (Notification == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                }

                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Serilog.Log.Error(ex, "Unable to configure sensor");

                State = previousState;
                cts.Cancel();
            }
            finally
            {
                IsBusy = false;
            }

            // The last step also falls back to the generic snackbar when it fails without having
            // shown a more specific message.
            if (State == previousState && Notification == null)
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        /// <summary>
        /// Callers create the view model by supplying only the two serial numbers. The other
        /// constructor parameters come from whatever binds this delegate.
        /// </summary>
        public delegate RemoveSensorFromNetworkViewModel Factory(
            string deviceSerialNumber,
            string sensorSerialNumber);
    }
}
