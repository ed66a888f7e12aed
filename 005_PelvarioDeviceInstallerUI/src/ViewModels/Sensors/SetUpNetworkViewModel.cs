/*
 * Runs three NFC workflows for a sensor network: writing network credentials into a manager
 * device, writing them into each sensor, and checking that the manager lists every sensor. Each
 * command handler resets progress and notifications, moves State to an in-progress value, and runs
 * numbered steps under a linked timeout token. It then either reaches a completed state or
 * restores the previous one. OnConfigureDevice fetches NetworkId and NetworkJoinKey and keeps them
 * on the instance, and OnConfigureSensor writes those same values, so the device step must succeed
 * first. A failing step shows a targeted notification and throws.
 */
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Exceptions;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Services;
using Serilog;
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors
{
    /// <summary>
    /// Bindable state (State, progress, status, IsBusy, network credentials) is changed only
    /// through SetProperty, so the view sees each step as it happens.
    /// </summary>
    public class SetUpNetworkViewModel : SensorWorkflowViewModel
    {
        /// <summary>
        /// Creates an instance for one device serial number, with the other constructor arguments
        /// supplied by the delegate's provider.
        /// </summary>
        public delegate SetUpNetworkViewModel Factory(string deviceSerialNumber);

        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly IESeriesNfcSensorService _sensorService;
        private readonly IDevicesRepository _deviceRepo;
        private readonly IToast.Factory _toastFactory;

        /// <summary>
        /// Begins at Start; each handler moves it to an in-progress value and then to a completed
        /// value, or back to whatever it held before the run.
        /// </summary>
        private SetUpNetworkWorkflowState _state = SetUpNetworkWorkflowState.Start;
        /// <summary>
        /// Set by OnConfigureDevice from the repository response and later written into sensors and
        /// compared against read-back data.
        /// </summary>
        private ushort _networkId;
        private byte[] _networkJoinKey;
        private bool _isBusy;
        private string _currentStepStatus;
        private double _currentStepProgress;

        /// <summary>
        /// Read once from preferences in the constructor, so a later change to the selected account
        /// or workspace does not reach this instance.
        /// </summary>
        protected int AccountId { get; }

        protected string Workspace { get; }

        /// <summary>
        /// Sent to the repository when network credentials are requested; the NFC identity checks
        /// use the serial numbers in the network composition instead.
        /// </summary>
        public string DeviceSerialNumber { get; }

        public SetUpNetworkWorkflowState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public ushort NetworkId
        {
            get => _networkId;
            private set => SetProperty(ref _networkId, value);
        }

        /// <summary>
        /// Decoded from the base64 join key in the repository response; the read-back checks
        /// compare it byte for byte with SequenceEqual.
        /// </summary>
        public byte[] NetworkJoinKey
        {
            get => _networkJoinKey;
            private set => SetProperty(ref _networkJoinKey, value);
        }

        /// <summary>
        /// True while a handler is running; each handler's finally block clears it whether the run
        /// succeeded, failed or timed out.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Command for a writing the network info for a device
        /// </summary>
        public ICommand ConfigureDevice { get; }

        /// <summary>
        /// Command for writing the network info for a sensor
        /// </summary>
        public ICommand ConfigureSensor { get; }

        /// <summary>
        /// Command for validating a network
        /// </summary>
        public ICommand Validate { get; }

        /// <summary>
        /// Holds a localized description of the step in progress; reset to null at the start of
        /// every run.
        /// </summary>
        public string CurrentStepStatus
        {
            get => _currentStepStatus;
            private set => SetProperty(ref _currentStepStatus, value);
        }

        /// <summary>
        /// A value from 0.0-1.0 which indicates the progress of the current step
        /// </summary>
        public double CurrentStepProgress
        {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }

        /// <summary>
        /// Takes its collaborators and the serial number, reads the account and workspace from
        /// preferences, and wires each command to its async handler.
        /// </summary>
        public SetUpNetworkViewModel(ILocalizationService localizationService, ISnackbar.Factory snackbarFactory, ICommandFactory commandFactory, INfcAdapter nfcAdapter, IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory, IESeriesNfcDeviceService deviceService, IESeriesNfcSensorService sensorService, IDevicesRepository deviceRepo, IToast.Factory toastFactory, IPreferences preferences, string deviceSerialNumber)
            : base(localizationService, snackbarFactory, commandFactory)
        {
            // Sensor networks are E-series units and WSN sensors, which speak V1, whatever unit was read before.
            ESeriesParserFactory.SetVersion(1);
            DeviceSerialNumber = deviceSerialNumber;

            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _sensorService = sensorService;
            _deviceRepo = deviceRepo;
            _toastFactory = toastFactory;

            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            // Each handler receives the command parameter plus a CancellationToken, which the
            // handler links with its own timeout.
            ConfigureDevice = commandFactory.Create<NetworkComposition>(OnConfigureDevice);
            ConfigureSensor = commandFactory.Create<NetworkElement.Sensor>(OnConfigureSensor);
            Validate = commandFactory.Create<NetworkComposition>(OnValidate);
        }

        /// <summary>
        /// Configures the manager device in nine reported steps: request credentials, connect over
        /// NFC, confirm model and serial, wake, write identifier, write network info with the
        /// sensor list, enable forming mode, reset, and read back. Step n reports n/9, so the bar
        /// moves 0, 0.111, 0.222 … 0.889 and finally 1.0.
        /// </summary>
        private async Task OnConfigureDevice(NetworkComposition networkComposition, CancellationToken cancellationToken)
        {
            var progress = 0;
            CurrentStepProgress = 0.0;
            CurrentStepStatus = null;
            // Clears any earlier notification so that the fail-safe check at the end only sees
            // notifications raised by this run.
            DismissNotification();

            // Remembered so that a failed run can put State back, and so that the end of the
            // method can tell failure from success.
            var previousState = State;
            State = SetUpNetworkWorkflowState.ConfiguringDevice;

            // The linked token cancels when either the caller cancels or 120 seconds pass, and it
            // replaces the parameter for every later call.
            var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_FetchingNetworkCredentials");

                // Model, serial number and device identifier in this object are the expected
                // values that the tag is checked against.
                var device = networkComposition.Device;

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                // Waits until an NFC device is found, or until the linked token cancels after the
                // timeout.
                var nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                var eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);

                // Unit info is checked in this order: null, then model, then serial number. Each
                // failure shows its own notification before throwing, so the generic fail-safe at
                // the end stays silent.
                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to retrieve unit info");
                }

                if (unitInfo.Model != device.Model)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                if (unitInfo.SerialNumber != device.SerialNumber)
                {
                    // Shows the serial number that was read, then the one that was expected.
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, device.SerialNumber));
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                // Credentials are requested with the device identifier read from the tag, not with
                // the one from the composition.
                var networkCredentials = await _deviceRepo.PostNetworkCredentials(AccountId, Workspace, DeviceSerialNumber, unitInfo.DeviceIdentifier, null, null, default);

                if (networkCredentials == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new Exception("Unable to retrieve network credentials");
                }

                // The repository value is narrowed to ushort with an unchecked cast, so the high
                // bits of anything above 65535 are dropped.
                NetworkId = (ushort)networkCredentials.NetworkId.Value;
                NetworkJoinKey = Convert.FromBase64String(networkCredentials.JoinKey);

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                // The device is woken only after its identity is confirmed and the credentials are
                // in hand, so no write is attempted on a wrong unit.
                if (!await _deviceService.EnsureActivated(eSeries, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to wake device");
                }

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingId");

                if (!await _deviceService.SetDeviceIdentifier(eSeries, device.DeviceIdentifier, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to set device identifier ");
                }

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingNetworkCredentials");

                // The manager receives the network id, the join key and the identifiers of every
                // sensor in the composition as its participant list.
                var result = await _deviceService.SetManagerNetworkInfo(eSeries, new ManagerNetworkInfo { NetworkId = NetworkId, JoinKey = NetworkJoinKey, Participants = networkComposition.Sensors.Select(x => x.DeviceIdentifier) }, 
                    cancellationToken);

                if (!result)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to set manager network info");
                }

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_EnablingNetworkFormingMode");

                if (!await _deviceService.EnableNetworkFormingMode(eSeries, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to enable network forming mode");
                }

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");

                // After the reset, the startup response must report the identifier written
                // earlier; a null response or a different identifier counts as not persisted.
                var startupInfo = await _deviceService.Reset(eSeries, cancellationToken);

                // we got a response with unexpected data
                if (startupInfo == null || startupInfo.DeviceIdentifier != device.DeviceIdentifier)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Device identifier not persisted through reset");
                }

                CurrentStepProgress = progress++ / (double)9;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingNetworkCredentials");

                // Reading back and comparing both the id and the key confirms that the write
                // survived the reset, not just that the write call returned true.
                var managerNetworkInfo = await _deviceService.GetManagerNetworkInfo(eSeries, cancellationToken);

                // we got a response with unexpected data
                if (NetworkId != managerNetworkInfo.NetworkId || !NetworkJoinKey.SequenceEqual(managerNetworkInfo.JoinKey))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Network info not persisted");
                }

                // Set to 1.0 directly because the last counted step left the bar at 8/9.
                CurrentStepProgress = 1.0;
                State = SetUpNetworkWorkflowState.ConfiguredDevice;
            }
            catch (TaskCanceledException e)
            {
                // Timeouts and caller cancellations land here and in the general catch below, both
                // of which restore State and cancel the linked source.
                Log.Error(e, "Timed out trying to configure device");
                State = previousState;
                // Cancels the linked source so that anything still observing the token is told to
                // stop.
                cts.Cancel();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to configure device");
                State = previousState;
                cts.Cancel();
            }
            finally
            {
                // Runs on every path, so the view never stays busy after a handler returns.
                IsBusy = false;
            }

            // fail safe, a notification should have been created in a more targetted way to help troubleshoot the issue
            if (State == previousState && Notification == null)
            {
                // A run that left State equal to previousState is treated as failed; the generic
                // error appears only if no targeted notification was shown first.
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        /// <summary>
        /// Configures one sensor in seven reported steps (0/7 to 6/7, then 1.0): connect, confirm
        /// model and serial, wake, write identifier, write the stored NetworkId and join key,
        /// reset, and read back. It relies on OnConfigureDevice having already set those values on
        /// this instance.
        /// </summary>
        private async Task OnConfigureSensor(NetworkElement.Sensor sensor, CancellationToken cancellationToken)
        {
            var progress = 0;
            CurrentStepProgress = 0.0;
            CurrentStepStatus = null;
            DismissNotification();

            var previousState = State;
            // The in-progress and completed states carry the sensor, so the view can tell which
            // sensor is being worked on.
            State = SetUpNetworkWorkflowState.ConfiguringSensor(sensor);

            var timeoutCts = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                var nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                var eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                // Uses the sensor service rather than the device service for every NFC call in
                // this workflow.
                var unitInfo = await _sensorService.GetUnitInfo(eSeries, cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to retrieve unit info");
                }

                if (unitInfo.Model != sensor.Model)
                {
                    // Tries a model-specific message key first and falls back to the generic key
                    // when that lookup returns null.
                    var modelMessage = LocalizationService.GetString($"Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_{sensor.Model}")
                                    ?? LocalizationService.GetString($"Sensors_Snackbar_UnexpectedConnection_UnexpectedModel");

                    ShowNotification(modelMessage);
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                if (unitInfo.SerialNumber != sensor.SerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, sensor.SerialNumber));
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                if (!await _sensorService.EnsureActivated(eSeries, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to wake sensor");
                }

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingId");

                if (!await _sensorService.SetDeviceIdentifier(eSeries, sensor.DeviceIdentifier, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to set device identifier");
                }

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingNetworkCredentials");

                // Writes the credentials kept from the device step; unlike the manager write, no
                // participant list is sent.
                if (!await _sensorService.SetMoteNetworkInfo(eSeries, new MoteNetworkInfo { NetworkId = NetworkId, JoinKey = NetworkJoinKey }, cancellationToken))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to set network info");
                }

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");

                // As with the manager, the reset response must carry the identifier written just
                // before.
                var startupInfo = await _sensorService.Reset(eSeries, cancellationToken);

                // we got a response with unexpected data
                if (startupInfo == null || startupInfo.DeviceIdentifier != sensor.DeviceIdentifier)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Device identifier not persisted through reset");
                }

                CurrentStepProgress = progress++ / (double)7;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingNetworkCredentials");

                // The values read back must equal the stored NetworkId and NetworkJoinKey, or the
                // sensor is treated as not persisted.
                var moteNetworkInfo = await _sensorService.GetMoteNetworkInfo(eSeries, cancellationToken);

                // we got a response with unexpected data
                if (NetworkId != moteNetworkInfo.NetworkId || !NetworkJoinKey.SequenceEqual(moteNetworkInfo.JoinKey))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Network info not persisted");
                }

                CurrentStepProgress = 1.0;
                // Reached only when every step passed; a thrown exception skips this line and the
                // catch restores the previous state.
                State = SetUpNetworkWorkflowState.ConfiguredSensor(sensor);
            }
            catch (TaskCanceledException e)
            {
                Log.Error(e, "Timed out trying to configure sensor");
                State = previousState;
                cts.Cancel();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to configure sensor");
                State = previousState;
                cts.Cancel();
            }
            finally
            {
                IsBusy = false;
            }

            // fail safe, a notification should have been created in a more targetted way to help troubleshoot the issue
            if (State == previousState && Notification == null)
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        /// <summary>
        /// Checks in three reported steps (0, 1/3, 2/3, then 1.0) that the manager knows every
        /// sensor: connect, confirm model and serial, then query the mote array for the
        /// composition's sensor identifiers.
        /// </summary>
        private async Task OnValidate(NetworkComposition networkComposition, CancellationToken cancellationToken)
        {
            var progress = 0;
            CurrentStepProgress = 0.0;
            CurrentStepStatus = null;
            DismissNotification();

            var previousState = State;
            State = SetUpNetworkWorkflowState.Validating;

            // Allows five minutes rather than the 120 seconds used for configuration, linked with
            // the caller's token in the same way.
            var timeoutCts = new CancellationTokenSource(TimeSpan.FromMinutes(5));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, timeoutCts.Token);
            cancellationToken = cts.Token;

            try
            {
                IsBusy = true;

                var device = networkComposition.Device;

                CurrentStepProgress = progress++ / (double)3;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                var nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                var eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / (double)3;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new NfcCommuncicationException("Unable to retrieve unit info");
                }

                if (unitInfo.Model != device.Model)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                if (unitInfo.SerialNumber != device.SerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, device.SerialNumber));
                    throw new UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                var sensors = networkComposition.Sensors;

                CurrentStepProgress = progress++ / (double)3;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ValidatingNetwork");

                // Passes the sensor identifiers together with the literal 3 as arguments to the
                // query.
                var moteArray = await _deviceService.GetMoteArray(eSeries, sensors.Select(x => x.DeviceIdentifier), 3, cancellationToken);

                // Fails if any expected sensor matches no returned entry. With sensors A and B and
                // an array holding only A, B matches nothing and the check throws; with an empty
                // sensor list, Any is false and validation passes.
                if (sensors.Any(sensor => moteArray.All(aclEntry => sensor.DeviceIdentifier != aclEntry.DeviceIdentifier)))
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                    throw new Exception("Unable to verify all sensors in the mote array");
                }

                CurrentStepProgress = 1.0;
                // Validated is set only after the lookup finds every sensor.
                State = SetUpNetworkWorkflowState.Validated;
            }
            catch (TaskCanceledException e)
            {
                Log.Error(e, "Timed out trying to validate network");
                State = previousState;
                cts.Cancel();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to validate network");
                State = previousState;
                cts.Cancel();
            }
            finally
            {
                // Clears the busy flag on success, timeout and failure alike.
                IsBusy = false;
            }

            // fail safe, a notification should have been created in a more targetted way to help troubleshoot the issue
            if (State == previousState && Notification == null)
            {
                // As in the other handlers, this runs only when State was restored and no targeted
                // notification was raised.
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }
    }
}
