/*
 * Pairs one wireless sensor with an E-series device over NFC and records the pairing with the
 * remote service, as a sequence of screen states. The constructor starts in ActivatingDevice.
 * Activate and SelectSensor lead to SelectedSensor. PrepareDevice reads or assigns the device's
 * network credentials and stores its connected sensors. ConfigureSensor registers the sensor
 * remotely and writes its identifier and credentials over NFC. ConfigureDevice adds the sensor's
 * MAC to the device, waits for the sensor to appear and reads its first values; if the sensor is
 * not found, ResetSensor resets it and returns to ConfiguredSensor so ConfigureDevice can run
 * again. The steps share fields (network credentials, sibling sensors, sensor identifier and MAC,
 * and the _addedSensorAPI and _addedSensorNFC flags), so they must run in that order, and each NFC
 * command restores its previous state on a caught failure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Constants;
using Pelvario.DeviceInstaller.UI.Constants.Navigation;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Services;
using Serilog;
using Xamarin.Forms;
using static Pelvario.DeviceInstaller.Core.NFC.Models.UnitInfo;
using static Pelvario.DeviceInstaller.UI.Models.Workflows.AddSensorWorkflowState;
using static SyveVik.Devices.ESeries.Enumerations.Default.Component;
using static SyveVik.Devices.ESeries.Enumerations.Default.Location;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors
{
    public class AddSensorToNetworkViewModel : SensorWorkflowViewModel
    {
        #region -//- Fields -//-

        private string _expectedSensorModel;
        /// <summary>
        /// Trimmed serial chosen in SelectSensor. OnConfigureSensor and OnResetSensor reject a
        /// scanned sensor whose serial differs from it, and accept any sensor while it is still
        /// null.
        /// </summary>
        private string _expectedSensorSerialNumber;

        private bool _isActivated;
        /// <summary>
        /// Becomes true when the device already lists the sensor, either because its serial is
        /// among the sibling sensors or because OnConfigureDevice added the ACL entry. Once true,
        /// the instance bump and the ACL step are skipped, and Canceled no longer removes the
        /// remote record.
        /// </summary>
        private bool _addedSensorNFC;
        /// <summary>
        /// Becomes true once AddSensor succeeds remotely. A repeated OnConfigureSensor then skips
        /// the association check and the save, and Canceled relies on this flag to roll the remote
        /// record back.
        /// </summary>
        private bool _addedSensorAPI;
        /// <summary>
        /// Allows one reset prompt between failures. OnResetSensor sets it. The next failed mote
        /// search in OnConfigureDevice clears it and reports failure instead of prompting for
        /// another reset.
        /// </summary>
        private bool _hasRetriedSensorReset;

        /// <summary>
        /// Private list of the sensors already known remotely for this device. SelectSensor checks
        /// it for duplicates and OnConfigureSensor appends the sensor it saves, so the sequence
        /// passed in by the caller is never changed.
        /// </summary>
        private List<Sensor> _remoteSensors;

        private AddSensorWorkflowState _state;
        private string _sensorLabel;
        private string _sensorSerialNumber;
        private string _sensorModel;
        private byte[] _sensorMacAddress;

        /// <summary>
        /// Network id and join key that the sensor must join. OnPrepareDevice fills them from the
        /// device or from the remote service, and OnConfigureSensor writes them to the sensor and
        /// checks them after the reset.
        /// </summary>
        private ushort _networkId;
        private byte[] _networkJoinKey;

        private bool _isBusy;
        private IEnumerable<SensorReading> _sensorReadings;

        private string _currentStepStatus;

        private double _currentStepProgress;

        private string _heading;
        private string _body;

        #endregion // Fields

        #region -//- Services -//-

        /// <summary>
        /// NFC services: the adapter finds and connects to a tag, the factory wraps it as an
        /// E-series unit, and the device and sensor services issue the commands for each of those
        /// two roles.
        /// </summary>
        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly IESeriesNfcSensorService _sensorService;

        /// <summary>
        /// Remote repository used for network credentials, sensor records, association lookups and
        /// storing readings.
        /// </summary>
        private readonly IDevicesRepository _devicesRepo;

        private readonly IToast.Factory _toastFactory;
        private readonly IKeyboardHelper _keybaordHelper;
        private readonly IDevicesApiClient _devicesApiClient;
        private readonly INotificationHelper _notificationHelper;

        #endregion // Services

        #region -//- Properties -//-

        /// <summary>
        /// Account and workspace are read once from preferences in the constructor, and every
        /// remote call passes both.
        /// </summary>
        protected int AccountId { get; }
        protected string Workspace { get; }


        /// <summary>
        /// Serial number of the device the sensor is added to. Every device scan is compared
        /// against it.
        /// </summary>
        public string DeviceSerialNumber { get; }
        /// <summary>
        /// Identifier read from the sensor. UpdateDeviceIdentifier and UpdateSensorIdentifier then
        /// change it. The result is written back to the sensor and used to find the sensor in the
        /// device's mote array.
        /// </summary>
        public DeviceIdentifier SensorDeviceIdentifier { get; private set; }
        /// <summary>
        /// Sensors the device reports as connected. OnPrepareDevice sets it and it is never null
        /// after that step, but OnConfigureSensor reads it without a check, so PrepareDevice must
        /// have succeeded first.
        /// </summary>
        private IEnumerable<ISensorIdentifier> _siblingSensors;


        /// <summary>
        /// Current workflow step. Only this class changes it, and each NFC command puts back the
        /// value it started from when it catches a failure.
        /// </summary>
        public AddSensorWorkflowState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }


        public string SensorLabel
        {
            get => _sensorLabel;
            set => SetProperty(ref _sensorLabel, value);
        }

        public string SensorSerialNumber
        {
            get => _sensorSerialNumber;
            private set => SetProperty(ref _sensorSerialNumber, value);
        }

        public string SensorModel
        {
            get => _sensorModel;
            set => SetProperty(ref _sensorModel, value);
        }

        /// <summary>
        /// MAC read from the sensor in OnConfigureSensor and added to the device's ACL by
        /// OnConfigureDevice. It stays unset when the sensor was already listed on the device, and
        /// in that case the ACL step is skipped.
        /// </summary>
        public byte[] SensorMacAddress
        {
            get => _sensorMacAddress;
            private set => SetProperty(ref _sensorMacAddress, value);
        }


        public ushort NetworkId
        {
            get => _networkId;
            private set => SetProperty(ref _networkId, value);
        }

        public byte[] NetworkJoinKey
        {
            get => _networkJoinKey;
            private set => SetProperty(ref _networkJoinKey, value);
        }


        /// <summary>
        /// True while one of the four NFC commands runs. Each of them clears it in a finally block,
        /// which also runs on an early return.
        /// </summary>
        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        public IEnumerable<SensorReading> SensorReadings
        {
            get => _sensorReadings;
            private set => SetProperty(ref _sensorReadings, value);
        }

        public string CurrentStepStatus
        {
            get => _currentStepStatus;
            // Every new status text is also written to the log, including the null each command
            // sets before its first step.
            private set
            {
                SetProperty(ref _currentStepStatus, value);
                Log.Information($"Step: {value}");
            }
        }

        /// <summary>
        /// Fraction of the running command, from 0 to 1. For example, it is 0.3 while the fourth of
        /// ten steps runs.
        /// </summary>
        public double CurrentStepProgress
        {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }


        /// <summary>
        /// Heading and Body are set as each step succeeds, naming the device or sensor involved in
        /// the next step.
        /// </summary>
        public string Heading
        {
            get => _heading;
            private set => SetProperty(ref _heading, value);
        }

        public string Body
        {
            get => _body;
            private set => SetProperty(ref _body, value);
        }


        public ICommand Activate { get; }
        /// <summary>
        /// Sensor record returned by the remote add. OnConfigureDevice attaches the readings to it,
        /// and Canceled clears it after a rollback.
        /// </summary>
        public Sensor ResultingSensor { get; private set; }

        #endregion // Properties

        #region -//- Commands -//-

        /// <summary>
        /// The fields these commands read require them to run in order: PrepareDevice, then
        /// ConfigureSensor, then ConfigureDevice. ResetSensor is only reached after ConfigureDevice
        /// switches to ResetingSensor.
        /// </summary>
        public ICommand PrepareDevice { get; set; }
        public ICommand ConfigureSensor { get; set; }
        public ICommand ConfigureDevice { get; set; }
        public ICommand ResetSensor { get; set; }

        #endregion // Commands


        #region Constructor

        /// <summary>
        /// Takes the services plus three per-screen values: the device serial, the activation flag
        /// and the remote sensors. remoteSensors must not be null, because ToList throws on a null
        /// source.
        /// </summary>
        public AddSensorToNetworkViewModel(ILocalizationService localizationService,
                                           ISnackbar.Factory snackbarFactory,
                                           ICommandFactory commandFactory,

                                           INfcAdapter nfcAdapter,
                                           IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
                                           IESeriesNfcDeviceService deviceService,
                                           IESeriesNfcSensorService sensorService,

                                           IDevicesRepository devicesRepo,

                                           IToast.Factory toastFactory,
                                           IDevicesApiClient devicesApiClient,
                                           IKeyboardHelper keyboardHelper,
                                           string deviceSerialNumber,
                                           bool isActivated,
                                           IEnumerable<Sensor> remoteSensors,
                                           INotificationHelper notificationHelper,
                                           IPreferences preferences)
            : base(localizationService, snackbarFactory, commandFactory)
        {
            // Sensor networks are E-series units and WSN sensors, which speak V1, whatever unit was read before.
            ESeriesParserFactory.SetVersion(1);
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _sensorService = sensorService;

            _devicesRepo = devicesRepo;
            _toastFactory = toastFactory;
            _keybaordHelper = keyboardHelper;
            _devicesApiClient = devicesApiClient;
            _notificationHelper = notificationHelper;

            _isActivated = isActivated;
            // Copied so that the Add in OnConfigureSensor stays local to this screen.
            _remoteSensors = remoteSensors.ToList();

            State = ActivatingDevice;
            DeviceSerialNumber = deviceSerialNumber;

            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;

            // Each command wraps a handler below. The async handlers receive the cancellation
            // token that the command supplies.
            Activate = commandFactory.Create(OnActivated);
            PrepareDevice = commandFactory.Create(OnPrepareDevice);
            ConfigureSensor = commandFactory.Create(OnConfigureSensor);
            ConfigureDevice = commandFactory.Create(OnConfigureDevice);
            ResetSensor = commandFactory.Create(OnResetSensor);

            // Canceled undoes a remote sensor add that never reached the device.
            Canceled += AddSensorToNetworkViewModel_Canceled;
        }

        #endregion // Constructor


        #region Overrides of ScreenViewModel

        /// <summary>
        /// Network connectivity alerts are shown only while this screen is visible.
        /// </summary>
        public override void OnAppearing()
        {
            base.OnAppearing();
            ShouldShowNetworkConnectivityAlerts = true;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            ShouldShowNetworkConnectivityAlerts = false;
        }

        #endregion // Overrides of ScreenViewModel


        #region Transition Commands

        private void OnActivated()
        {
            State = SelectingSensor;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its errors. A serial already in
        /// _remoteSensors gets a notification and no state change. Otherwise it stores the trimmed
        /// serial and the model, shows SelectingSensor for 200 ms, then switches to SelectedSensor
        /// with the prepare-device heading. The duplicate check compares the serial as passed,
        /// before trimming.
        /// </summary>
        public async void SelectSensor(string serialNumber, string model)
        {
            //Do not add the same sensor twice, it will cause db errors
            if (_remoteSensors.Any(x => x.SerialNumber == serialNumber))
            {
                //Sensor has already been added, show notification on device screen
                ShowNotification(LocalizationService.FormatString("AddSensor_Error_AlreadyAdded", serialNumber, DeviceSerialNumber));
                return;
            }

            State = SelectingSensor;

            _expectedSensorSerialNumber = serialNumber.Trim();
            _expectedSensorModel = model;
            await Task.Delay(200); // Prevent ui artifacts

            Heading = LocalizationService.FormatString("AddSensor_Heading_PrepareDevice", DeviceSerialNumber);
            State = SelectedSensor;
        }

        /// <summary>
        /// Connects to the device, checks that it is the expected unit, wakes it and stores its
        /// connected sensors, then settles the network credentials. A device with default
        /// credentials gets new ones from the remote service; they are written, the device is reset
        /// and the credentials are read back. A device with its own credentials keeps them, and the
        /// remote copy is brought in line. The command ends in PreparedDevice with NetworkId and
        /// NetworkJoinKey set.
        /// </summary>
        private async Task OnPrepareDevice(CancellationToken cancellationToken)
        {
            // 1. Select Devce Complete (NFC/Remote)
            // 2. Read Device info

            // 3. Send heartbeat (nfc)

            // 4. Check for other sensors
            // 5. Check for other sensor with same serial number
            // 6. Check for sensor with same position
            // 7. Increment existing sensor with same position

            // 8. Read network credentials (nfc)
            // 9. Add network credentials to remote, if needed (connection)
            // 10. Read network credentials to validate remote (nfc)
            // 11. Set network credentials if needed (nfc)
            // 12. Reset if needed (Probably not)
            // 13. Read network credentials to validate (if needed)

            double numSteps = 5;
            // Progress is progress/numSteps, taken before each increment: 0, 0.2, 0.4, 0.6 and 0.8
            // across the five common steps. On the default-credentials branch numSteps becomes 10
            // while progress is already 5, so the next steps show 0.5, 0.6, 0.7 and 0.8 before the
            // final 1.
            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            // Stops before any state change when NFC is off. The helper shows its own error, and
            // the generic message below is never reached.
            if (!_nfcAdapter.IsAvailable())
            {
                Log.Error("NFC is not availble or enabled");
                await _notificationHelper.ShowNFCUnavailableError();
                return;
            }

            // Clears any message left by an earlier attempt, so the Notification checks below only
            // react to this run.
            DismissNotification();

            // The state to return to on failure. The final check also compares against it to tell
            // a failed run from a successful one.
            AddSensorWorkflowState previousState = State;
            State = PreparingDevice;
            // The linked source lets either the command's token or the workflow token stop the NFC
            // and remote calls. cts.Cancel in the handlers then stops anything still running on
            // that token.
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, WorkflowCancellationToken);
            cancellationToken = cts.Token;
            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");
                INfcDevice nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                // The found tag is wrapped once, and the same wrapper is used for every call in
                // this command.
                IESeriesNfcDevice eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");
                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                }

                // A unit that is not a device model, or a device with another serial, ends the
                // command with a specific notification. The later Notification checks then leave
                // that message in place.
                if (!Core.NFC.Models.UnitInfo.Models.IsDevice(unitInfo.Model) )
                {
					ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
				}

                if (unitInfo.SerialNumber != DeviceSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, DeviceSerialNumber));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                // A false result from EnsureActivated is turned into an NFC error so that the
                // shared NFC handler runs.
                if (!await _deviceService.EnsureActivated(eSeries, cancellationToken))
                {
                    throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to wake device");
                }

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_RetrievingOtherSensors");

                IEnumerable<ISensorIdentifier> connectedSensors = await _deviceService.GetConnectedSensors(eSeries, cancellationToken);
                // A null result is stored as an empty sequence, so the later Any and Where calls
                // on _siblingSensors see no siblings instead of failing.
                _siblingSensors = connectedSensors ?? Enumerable.Empty<ISensorIdentifier>();
                
                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingNetworkCredentials");

                // NFC stores network info inversed (big endian), but processes it normally (little endian)
                var networkInfo = await _deviceService.GetManagerNetworkInfo(eSeries, cancellationToken);
                if (networkInfo == null)
                {
                    throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to retrieve network credentials");
                }

                // Default credentials take the longer path: fetch new credentials remotely, write
                // them with an empty participant list, reset the device, and read them back to
                // compare.
                if (Core.NFC.Models.NetworkInfo.IsDefault(networkInfo))
                {
                    numSteps += 5; // Add steps for assigning network credentials
                    CurrentStepProgress = progress++ / numSteps;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_FetchingNetworkCredentials");

                    INetworkCredentials networkCredentials = await _devicesRepo.PostNetworkCredentials(AccountId, Workspace, DeviceSerialNumber, unitInfo.DeviceIdentifier);
                    // A null response aborts through the NFC handler before anything has been
                    // written to the device.
                    if (networkCredentials == null) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to retrieve network credentials");

                    // The id is narrowed to ushort, and the key arrives as Base64. A malformed key
                    // throws FormatException, which ends in the general handler and restores the
                    // previous state.
                    NetworkId = (ushort)networkCredentials.NetworkId;
                    NetworkJoinKey = Convert.FromBase64String(networkCredentials.JoinKey);

                    CurrentStepProgress = progress++ / numSteps;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingDevice");

                    var setNetworkInfoResult = await _deviceService.SetManagerNetworkInfo(eSeries, new Core.NFC.Models.ManagerNetworkInfo { NetworkId = NetworkId, JoinKey = NetworkJoinKey, Participants = new DeviceIdentifier[0] }, cancellationToken);
                    if( !setNetworkInfoResult) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to set manager network info");
                    
                    CurrentStepProgress = progress++ / numSteps;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingDevice");
                    
					// A null reset result counts as failure. After a successful reset the
					// credentials are read again and compared with the written ones, id by value
					// and key byte by byte.
					var resetResult = await _deviceService.Reset(eSeries, cancellationToken);
					if (resetResult == null) throw new Core.NFC.Exceptions.NfcCommuncicationException("Device identifier not persisted through reset");

					CurrentStepProgress = progress++ / numSteps;
					CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingNetworkCredentials");

					// Re-retrieve and validate network info
					networkInfo = await _deviceService.GetManagerNetworkInfo(eSeries, cancellationToken);
					if (NetworkId != networkInfo.NetworkId
					 || !NetworkJoinKey.SequenceEqual(networkInfo.JoinKey))
					{
						throw new Core.NFC.Exceptions.NfcCommuncicationException("Network info not persisted");
					}
				} 
                else
                {
                    // The device keeps its own credentials. The join key is compared with the
                    // remote copy as Base64 text, ignoring case, and a mismatch in either value
                    // overwrites the remote copy with the device's values.
                    string joinKey = Convert.ToBase64String(networkInfo.JoinKey);

					try
					{
                        NetworkDetailsDto networkDetailsDto = await _devicesApiClient.GetNetworkCredentialsAsync(AccountId, Workspace, DeviceSerialNumber, cancellationToken);
                        if (networkInfo.NetworkId != networkDetailsDto.NetworkId || !joinKey.Equals(networkDetailsDto.JoinKey, StringComparison.OrdinalIgnoreCase))
						{
							Log.Warning($"Remote network credentials did not match device network credentials;\nDevice Network Id: {networkInfo.NetworkId}\nDevice Join Key: {joinKey}\nRemote Network Id: {networkDetailsDto.NetworkId}\nRemote Join Key:{networkDetailsDto.JoinKey}\nUpdating remote crentials to match device credentials");
							await _devicesRepo.PostNetworkCredentials(AccountId, Workspace, DeviceSerialNumber, unitInfo.DeviceIdentifier, (int)networkInfo.NetworkId, joinKey, cancellationToken);
						}
					} 
                    catch (ApiException ex)
                    {
                        // A 404 means no remote credentials exist for this device, so the device's
                        // credentials are posted. Any other API error is rethrown and handled by
                        // the general catch.
                        if (ex.StatusCode == 404)
                        {
							await _devicesRepo.PostNetworkCredentials(AccountId, Workspace, DeviceSerialNumber, unitInfo.DeviceIdentifier, (int)networkInfo.NetworkId, joinKey, cancellationToken);
                        }
                        else
                        {
                            throw;
                        }
                    }

					// On this branch, the credentials used from here on are the ones read from the
					// device.
					NetworkId = networkInfo.NetworkId;
					NetworkJoinKey = networkInfo.JoinKey;
				}

                // The heading for the next step names the sensor chosen in SelectSensor.
                Heading = LocalizationService.FormatString("AddSensor_Heading_ConfigureSensor", _expectedSensorSerialNumber);
                CurrentStepProgress = 1;
                State = PreparedDevice;
            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, "Timed out trying to configure device");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            catch (Core.NFC.Exceptions.NfcCommuncicationException ex)
            {

                Log.Error(ex, "NFC Communication Error");
                State = previousState;
                // Only the NFC handler adds a message here, and only when no specific one, such as
                // a wrong model or serial, is already showing.
                if (Notification == null) ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to configure device");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            finally
            {
                IsBusy = false;
            }

            // Reached after success or after a caught failure. On success State differs from
            // previousState, so nothing is shown; a failure that showed no message gets the
            // generic one.
            if (State == previousState && Notification == null)
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        /// <summary>
        /// Reads the sensor over NFC, checks its model, serial and existing associations, adjusts
        /// its identifier, and saves it remotely once. Unless the device already lists the sensor,
        /// it then writes the identifier and network credentials, resets the sensor and checks that
        /// both survived. It needs OnPrepareDevice to have set _siblingSensors, NetworkId and
        /// NetworkJoinKey.
        /// </summary>
        private async Task OnConfigureSensor(CancellationToken cancellationToken)
        {
            //// 1. Select sensor Complete ( same as Device/Remote )
            //// 2. Process scan -> Read Sensor Info (NFC)
            //// 3. Validate Serial Number (Check Association)
            //// 4. Check for sibling sensors
            //// 5. Check for other sensor with same serial number
            //// 6. Check for sensor with same position
            //// 8. Add sensor info to remote
            //// 7. Increment existing sensor with same position

            //// 8. Send heartbeat
            //// 9. Read mac address
            //// 10. Write device identifier
            //// 11. Write network credentials
            //// 12. Reset 
            //// 13. Read device ID (confirm pairing)

            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();

            AddSensorWorkflowState previousState = State;
            State = ConfiguringSensor;
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, WorkflowCancellationToken);
            cancellationToken = cts.Token;
            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForSensor");

                INfcDevice nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                IESeriesNfcDevice eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingSensorInfo");
                Core.NFC.Models.UnitInfo unitInfo;
                // If unit info cannot be read and the NDEF serial matches the expected sensor, the
                // battery message is shown; otherwise the error is only logged. Both returns leave
                // through the finally block alone, so State stays ConfiguringSensor and no generic
                // message follows.
                try
                {
                    unitInfo = await _sensorService.GetUnitInfo(eSeries, cancellationToken);
                }
                catch (Core.NFC.Exceptions.NfcCommuncicationException ex)
                {
                    Log.Information("Unable to read unit info, querying NDEF");
                    if (eSeries.ReadNDefInfo().SerialNumber.Equals(_expectedSensorSerialNumber))
                    {
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_BatteryDead"));
                        return;
                    }
                    Log.Error(ex, "Unable to read unit info for sensor");
                    return;
                }

                // The identifier read here is only the starting point. The model-based and
                // sibling-based updates below change it before anything is saved or written.
                SensorDeviceIdentifier = unitInfo.DeviceIdentifier;
                SensorSerialNumber = unitInfo.SerialNumber;
                SensorModel = unitInfo.Model;

                Log.Information($"Connected to sensor {unitInfo.SerialNumber} {unitInfo.DeviceIdentifier}");

                if (!Core.NFC.Models.UnitInfo.Models.IsSensor(unitInfo.Model))
                {
                    // Looks up a message specific to the scanned model, and falls back to the
                    // general one when that lookup yields null.
                    string message = LocalizationService.GetString($"Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_{unitInfo.Model}") ?? LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel");
                    ShowNotification(message);
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                // Validate Serial Number
                if (_expectedSensorSerialNumber != null && unitInfo.SerialNumber != _expectedSensorSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, _expectedSensorSerialNumber));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_CheckingSensorAssociation");

                string associatedDeviceIdentifier = null;
                // The association lookup is skipped once the remote add has succeeded in an
                // earlier run of this command.
                if (!_addedSensorAPI)
                {
                    associatedDeviceIdentifier = await _devicesRepo.SensorAssociatedDevice(AccountId, Workspace, unitInfo.SerialNumber);
                    /* ADD SENSOR TO DEVICE FAIL-SAFE ON FIRST BRANCH END*/
                    if (associatedDeviceIdentifier == DeviceSerialNumber)
                    {
                        // A sensor already tied to this device or to another one stops the command
                        // with a message. The plain Exception ends in the general handler, which
                        // restores the state and leaves that message showing.
                        ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_AlreadyAdded", SensorSerialNumber, DeviceSerialNumber));
                        throw new Exception("Sensor already added");
                    }
                    /* ADD SENSOR TO DIFFERENT DEVICE ELSE BRANCH START */
                    else if (!string.IsNullOrEmpty(associatedDeviceIdentifier))
                    {
                        // Paired to other device on same model
                        ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_AlreadyAddedDifferentDevice", SensorSerialNumber, associatedDeviceIdentifier, DeviceSerialNumber));
                        throw new Exception("This sensor has already been added to another device");
                    }
                    /* ADD SENSOR TO DIFFERENT DEVICE ELSE BRANCH END */
                }

                bool alreadyAddedOverNFC = false;
                // Compare sibling sensors for Serial Number
                if (_siblingSensors.Any(x => x.SerialNumber == SensorSerialNumber))
                {
                    Log.Warning("Sensor already added, joining via API");
                    _addedSensorNFC = true;
                    alreadyAddedOverNFC = true;
                }

                /* UPDATE DEVICE ID OF SENSOR START */
                SensorDeviceIdentifier = UpdateDeviceIdentifier(unitInfo.Model, SensorDeviceIdentifier);
                
                if (!_addedSensorNFC)
                {
                    UpdateSensorIdentifier(unitInfo);
                }

                // On a retry after the remote add, the save step is skipped but still counted, so
                // later steps keep their fractions.
                if (_addedSensorAPI)
                {
                    progress++;
                }
                else
                {
                    CurrentStepProgress = progress++ / 10.0;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SavingToDatabase");
                    try
                    {
                        var sensorInfo = new Core.NFC.Models.NetworkElement.Sensor { SerialNumber = SensorSerialNumber, Model = SensorModel, DeviceIdentifier = SensorDeviceIdentifier };
                        // NetworkJoinKey must already be set by OnPrepareDevice. The key goes to
                        // the remote service as Base64.
                        var networkJoinKey = Convert.ToBase64String(NetworkJoinKey);

                        var sensor = await _devicesRepo.AddSensor(AccountId, Workspace, DeviceSerialNumber, sensorInfo, NetworkId, networkJoinKey, cancellationToken).AsTask();
                        // Set straight after the add succeeds, so a later failure or a cancel
                        // knows that a remote record exists.
                        _addedSensorAPI = true;

                        // Appended so that a later SelectSensor on this screen refuses the same
                        // serial.
                        _remoteSensors.Add(sensor);
                        ResultingSensor = sensor;
                    }
                    catch (ApiException ex) when (ex.StatusCode == 409)
                    {
                        ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_AlreadyAddedDifferentDevice_DifferentAccount", SensorSerialNumber));
                        throw new Exception("This sensor has already been associate with a device in another account");
                    }
                }
                /* UPDATE DEVICE ID OF SENSOR END */

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WakingSensor");
                // The sensor is woken before the branch below, so even an already-listed sensor is
                // awake when ConfigureDevice follows.
                if (!await _sensorService.EnsureActivated(eSeries, cancellationToken))
                {
                    throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to wake sensor");
                }

                // Already listed on the device: nothing is written over NFC, and the flow goes
                // straight to ConfiguredSensor.
                if (alreadyAddedOverNFC)
                {
                    CurrentStepProgress = 1; // Done configuring
                    Body = LocalizationService.FormatString("AddSensor_Body_ConfigureDevice", DeviceSerialNumber);
                    State = ConfiguredSensor;
                    return;
                }


                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingMacAddress");
                byte[] macAddress = await _sensorService.GetMacAddress(eSeries, cancellationToken);
                // A null or empty MAC counts as a failed read, because OnConfigureDevice adds this
                // value to the device's ACL.
                if (macAddress == null || !macAddress.Any()) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to retrieve MAC address");
                SensorMacAddress = macAddress;

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingId");
                bool setDeviceIdentifierResult = await _sensorService.SetDeviceIdentifier(eSeries, SensorDeviceIdentifier, cancellationToken);
                if (!setDeviceIdentifierResult) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to set device identifier");

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_WritingNetworkCredentials");
                bool setMoteNetworkInfoResult = await _sensorService.SetMoteNetworkInfo(eSeries, new Core.NFC.Models.MoteNetworkInfo { NetworkId = NetworkId, JoinKey = NetworkJoinKey }, cancellationToken);
                if (!setMoteNetworkInfoResult) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to set mote network info");

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingSensor");
                var resetResult = await _sensorService.Reset(eSeries, cancellationToken);
                if (resetResult == null) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to reset sensor");
                // The reset result must carry the identifier just written. A null result has
                // already failed the check on the line above.
                if (!SensorDeviceIdentifier.Equals(resetResult?.DeviceIdentifier)) throw new Core.NFC.Exceptions.NfcCommuncicationException("Device identifier not persisted");

                CurrentStepProgress = progress++ / 10.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingNetworkCredentials");
                var moteNetworkInfo = await _sensorService.GetMoteNetworkInfo(eSeries, cancellationToken);
                // A null read-back also fails here. With moteNetworkInfo null, the lifted
                // comparison NetworkId != null is true, so the key comparison is never reached.
                if (NetworkId != moteNetworkInfo?.NetworkId || !NetworkJoinKey.SequenceEqual(moteNetworkInfo?.JoinKey)) throw new Core.NFC.Exceptions.NfcCommuncicationException("Network info not persisted");

                CurrentStepProgress = 1; // Done configuring
                Body = LocalizationService.FormatString("AddSensor_Body_ConfigureDevice", DeviceSerialNumber);
                State = ConfiguredSensor;
            }
            /* CATCH EXCEPTIONS AND CANCEL NFC */
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, "Timed out trying to configure sensor");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            catch (Core.NFC.Exceptions.NfcCommuncicationException ex)
            {
                Log.Error(ex, "NFC Communication Error");
                State = previousState;
                cts.Cancel();
                if (Notification == null) ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to configure sensor");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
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

        /// <summary>
        /// Reconnects to the device and checks it, then adds the sensor's MAC to its ACL unless
        /// that is already done. It waits up to 60 seconds for the sensor to appear in the mote
        /// array, reads the sensor's values according to its model, and completes the workflow. The
        /// first missing mote leads to the ResetingSensor prompt; a miss after a reset leads to a
        /// failure message.
        /// </summary>
        private async Task OnConfigureDevice(CancellationToken cancellationToken)
        {
            // 1. Select configure device complete (nfc/remote)
            // 2. Read Device Info (NFC)

            // 3. Add ACL (NFC)
            // 4. Validate Mote Readings (NFC)
            // 5. Update IoT Hub

            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();

            AddSensorWorkflowState previousState = State;
            State = ConfiguringDevice;
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, WorkflowCancellationToken);
            cancellationToken = cts.Token;
            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / 5.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");
                INfcDevice nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                IESeriesNfcDevice eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / 5.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);

                if (unitInfo == null)
                {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                }

                if (!Core.NFC.Models.UnitInfo.Models.IsDevice(unitInfo.Model))
                {
					ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
				}

                if (unitInfo.SerialNumber != DeviceSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, DeviceSerialNumber));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                // The flag is set only after the device accepts the entry, so a retry after a
                // later failure does not add the entry twice.
                if (_addedSensorNFC)
                {
                    progress++;
                }
                else
                {
                    CurrentStepProgress = progress++ / 5.0;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_AddingSensorMACAddress");
                    var aclResult = await _deviceService.AddAclEntry(eSeries, SensorMacAddress, cancellationToken);
                    if (!aclResult) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to add ACL entry");
                    _addedSensorNFC = true;
                }

                CurrentStepProgress = progress++ / 5.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SensorAddedValidatingNetwork");
                // Searches by the identifier written to the sensor in OnConfigureSensor, for at
                // most 60 seconds.
                var moteArrayEntry = await _deviceService.FindMoteInArray(eSeries, SensorDeviceIdentifier, TimeSpan.FromSeconds(60), cancellationToken);
                if (moteArrayEntry == null)
                {
                    // First miss: switch to the reset prompt and return from inside try, so only
                    // the finally block runs and no message appears. After a reset, a miss shows
                    // the failure message, clears the flag for the next round and throws; the NFC
                    // handler then restores ConfiguredSensor and leaves this message showing.
                    if (!_hasRetriedSensorReset)
                    {
                        Heading = LocalizationService.FormatString("AddSensor_Heading_ResetSensor", SensorSerialNumber);
                        State = ResetingSensor;
                        return;
                    }
                    else
                    {
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_CouldNotValidateNetwork"));
                        _hasRetriedSensorReset = false;
                    }

                    throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to find sensor in mote array after sensor reset");
                }

                CurrentStepProgress = progress++ / 5.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingSensorValues");
                Log.Information($"Retrieving sensor data for {SensorModel} (Component: {SensorDeviceIdentifier.Component}, Instance: {SensorDeviceIdentifier.Instance}, LocationPrefix: {SensorDeviceIdentifier.LocationPrefix}, LocationNumber: {SensorDeviceIdentifier.LocationNumber})");
                IEnumerable<SensorReading> sensorReadings = null;
                try
                {
                    // Models 401 and 413 are read as proximity data, and 414 and 415 as analog
                    // data. Any other model leaves the readings null.
                    switch (SensorModel)
                    {
                        case "401":
                        case "413":
                            sensorReadings = await _deviceService.GetProximityData(eSeries, SensorDeviceIdentifier, cancellationToken);
                            break;
                        case "414":
                        case "415":
                            sensorReadings = await _deviceService.GetAnalogData(eSeries, SensorDeviceIdentifier, cancellationToken);
                            break;
                    }
                }
                catch (Exception ex)
                {
                    Log.Warning(ex, "Error reading sensor data, returning user to device detail page");
                }

                // Without readings the workflow still completes, and a message says no data could
                // be read.
                if (sensorReadings == null)
                {
                    OnComplete();
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_CouldNotReadData"));
                }
                else
                {
                    // The readings are stored locally before the workflow completes.
                    _devicesRepo.AddSensorReadings(new Dictionary<string, List<SensorReading>>() { { SensorSerialNumber, sensorReadings.ToList() } });
                    Log.Information($"Wrote sensor data to IoT hub: {sensorReadings.ToList()}");
                    SensorReadings = sensorReadings;
                    // ResultingSensor comes from the remote add in OnConfigureSensor.
                    ResultingSensor.SensorReadings = sensorReadings;
                    OnComplete();
                }
            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, "Timed out trying to configure device");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            catch (Core.NFC.Exceptions.NfcCommuncicationException ex)
            {
                Log.Error(ex, "NFC Communication Error");
                State = previousState;
                cts.Cancel();
                if (Notification == null) ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to configure device");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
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

        /// <summary>
        /// Reconnects to the sensor, checks its model and serial, resets it, and returns to
        /// ConfiguredSensor with the flag set, so the next OnConfigureDevice gets one more search
        /// before failing. It sets no in-progress state, so previousState is ResetingSensor when it
        /// is started from the reset prompt.
        /// </summary>
        private async Task OnResetSensor(CancellationToken cancellationToken)
        {
            // Three-step scale: 0, 1/3 and 2/3, then 1 at the end.
            int progress = 0;

            CurrentStepProgress = 0;
            CurrentStepStatus = null;

            DismissNotification();

            AddSensorWorkflowState previousState = State;
            CancellationTokenSource cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, WorkflowCancellationToken);
            cancellationToken = cts.Token;
            try
            {
                IsBusy = true;

                CurrentStepProgress = progress++ / 3.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForSensor");

                INfcDevice nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                IESeriesNfcDevice eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = progress++ / 3.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingSensorInfo");

                var unitInfo = await _sensorService.GetUnitInfo(eSeries, cancellationToken);
                Log.Information($"Connected to sensor {unitInfo.SerialNumber} {unitInfo.DeviceIdentifier}");

                if (unitInfo == null)
                {
                    throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to retrieve unit info");
                }

                if (!Core.NFC.Models.UnitInfo.Models.IsSensor(unitInfo.Model))
                {
                    string message = LocalizationService.GetString($"Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_{unitInfo.Model}") ?? LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel");
                    ShowNotification(message);
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                if (_expectedSensorSerialNumber != null && unitInfo.SerialNumber != _expectedSensorSerialNumber)
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, _expectedSensorSerialNumber));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                CurrentStepProgress = progress++ / 3.0;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ResettingSensor");

                var resetResult = await _sensorService.Reset(eSeries, cancellationToken);
                if (resetResult == null) throw new Core.NFC.Exceptions.NfcCommuncicationException("Unable to reset sensor");

                _hasRetriedSensorReset = true;

                CurrentStepProgress = 1; // Done configuring
                Body = LocalizationService.FormatString("AddSensor_Body_ConfigureDevice", DeviceSerialNumber);
                State = ConfiguredSensor;
            }
            catch(System.Net.Sockets.SocketException ex)
            {
                Log.Error(ex, "Connection Error");
                await ShowPopup_NoInternet();
                State = previousState;
				cts.Cancel();
                _nfcAdapter.Reset();

            }
            catch (TaskCanceledException ex)
            {
                Log.Error(ex, "Timed out trying to configure sensor");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
            }
            catch (Core.NFC.Exceptions.NfcCommuncicationException ex)
            {
                Log.Error(ex, "NFC Communication Error");
                State = previousState;
                cts.Cancel();
                if (Notification == null) ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                _nfcAdapter.Reset();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to configure sensor");
                State = previousState;
                cts.Cancel();
                _nfcAdapter.Reset();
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

        #endregion // Transition Commands

        /// <summary>
        /// Runs when the workflow is canceled. A sensor saved remotely but never added to the
        /// device's ACL or found in its sibling list is removed again. Failures are only logged,
        /// and in that case the flag and ResultingSensor keep their values.
        /// </summary>
        private async void AddSensorToNetworkViewModel_Canceled(object sender, EventArgs e)
        {
            if (_addedSensorAPI && !_addedSensorNFC)
            {
                try
                {
                    await _devicesApiClient.RemoveSensorAsync(SensorSerialNumber, AccountId.ToString(), Workspace);
                    _addedSensorAPI = false;
                    ResultingSensor = null;
                }
                catch (Exception ex)
                {
                    Log.Error(ex, "Error removing sensor after NFC failure");
                }
            }
        }

        /// <summary>
        /// Bumps the instance when another sensor on the device, with a different serial, has the
        /// same component, location prefix, location number and instance. All matches share that
        /// instance, so Max returns it and the result is one higher: a sibling at instance 0 makes
        /// this sensor instance 1. The byte cast wraps 255 to 0. The change is written to
        /// SensorDeviceIdentifier, while the comparison uses the passed sensor's identifier.
        /// </summary>
        private void UpdateSensorIdentifier(ISensorIdentifier sensor)
        {
            IEnumerable<ISensorIdentifier> matchingSensors = _siblingSensors.Where(new Func<ISensorIdentifier, bool>(x => x.DeviceIdentifier.Component == sensor.DeviceIdentifier.Component && x.DeviceIdentifier.LocationNumber == sensor.DeviceIdentifier.LocationNumber && x.DeviceIdentifier.LocationPrefix == sensor.DeviceIdentifier.LocationPrefix && x.DeviceIdentifier.Instance == sensor.DeviceIdentifier.Instance && !x.SerialNumber.Equals(sensor.SerialNumber)));
            if (matchingSensors.Any())
            {
                byte newInstance = matchingSensors
                    .Select(new Func<ISensorIdentifier, byte>(x => x.DeviceIdentifier.Instance)).Max();
                SensorDeviceIdentifier.Instance = (byte)(newInstance + 1);
            }
        }

        /// <summary>
        /// Sets the component and location prefix that each listed model uses, and resets Instance
        /// and LocationNumber to 0 for every model. Other models keep their component and prefix.
        /// The passed identifier itself is changed and then returned.
        /// </summary>
        private DeviceIdentifier UpdateDeviceIdentifier(string modelNumber, DeviceIdentifier deviceIdentifier)
        {
            // Component value that model 401 accepts alongside OutletGate and Manway. It gets the
            // Bottom prefix, as OutletGate does.
            int commodityConst = 52;
            switch (modelNumber)
            {
                // Model 401: any component other than OutletGate, Manway or 52 becomes Hatch with
                // prefix Top. For example, Manway keeps its component and gets Top with
                // LocationNumber 0.
                case "401":
                    if (!deviceIdentifier.Component.Equals((byte)OutletGate.Id))
                    {
                        if (!deviceIdentifier.Component.Equals((byte)Manway.Id))
                        {
                            if (!deviceIdentifier.Component.Equals((byte)commodityConst))
                            {
                                deviceIdentifier.Component = (byte)Hatch.Id;
                            }
                        }
                    }

                    if (deviceIdentifier.Component == (byte)Hatch.Id)
                    {
                        deviceIdentifier.LocationPrefix = (byte)Top.Id;
                    }
                    else if (deviceIdentifier.Component == (byte)Manway.Id)
                    {
                        deviceIdentifier.LocationPrefix = (byte)Top.Id;
                        deviceIdentifier.LocationNumber = 0;
                    }
                    else if (deviceIdentifier.Component == (byte)OutletGate.Id || deviceIdentifier.Component.Equals((byte)commodityConst))
                    {
                        deviceIdentifier.LocationPrefix = (byte)Bottom.Id;
                    }
                    break;
                // Models 413, 414 and 415 get a fixed component and prefix, whatever the sensor
                // reported.
                case "413":
                    deviceIdentifier.Component = (byte)SideFrame.Id;
                    deviceIdentifier.LocationPrefix = (byte)Al.Id;
                    break;
                case "414":
                    deviceIdentifier.Component = (byte)Commodity.Id;
                    deviceIdentifier.LocationPrefix = (byte)Left.Id;
                    break;
                case "415":
                    deviceIdentifier.Component = (byte)SideFrame.Id;
                    deviceIdentifier.LocationPrefix = (byte)Na.Id;
                    break;
            }

            // Runs after the switch for every model, so any instance or location number read from
            // the sensor ends as 0.
            deviceIdentifier.Instance = 0;
            deviceIdentifier.LocationNumber = 0;

            return deviceIdentifier;
        }

        #region -//- Factory -//-

        /// <summary>
        /// Builds a view model from the three per-screen values the constructor takes besides its
        /// services: the device serial number, the activation flag and the sensors already known
        /// remotely.
        /// </summary>
        public delegate AddSensorToNetworkViewModel Factory(string deviceSerialNumber, bool isActivated, IEnumerable<Sensor> remoteSensors);

        #endregion // Factory
    }
}
