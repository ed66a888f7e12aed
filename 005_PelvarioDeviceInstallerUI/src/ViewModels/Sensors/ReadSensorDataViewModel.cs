/*
 * A view model that reads the current values of a device's sensors over NFC and keeps them per
 * sensor serial number. The QueryDevice command runs the whole sequence. It connects to a tag and
 * checks that it is the expected device model and serial number. If no sensor list was supplied,
 * it asks the device for its connected sensors, then reads each sensor and fills SensorReadings.
 * State, IsBusy and the step status and progress properties change as the run goes on, and
 * failures put State back to its value before the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Helpers;
using Pelvario.DeviceInstaller.UI.Models.Sensors;
using Pelvario.DeviceInstaller.UI.Models.Workflows;
using Pelvario.DeviceInstaller.UI.Services;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Sensors {
    public class ReadSensorDataViewModel : SensorWorkflowViewModel {
        /// <summary>
        /// Backing field for State, raised through SetProperty so bindings see each workflow
        /// change.
        /// </summary>
        private ReadSensorDataWorkflowState _state;
        private bool _isBusy;

        private readonly INfcAdapter                    _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory      _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService       _deviceService;
        private readonly IToast.Factory                 _toastFactory;
        private readonly INotificationHelper            _notificationHelper;

        public string DeviceSerialNumber { get; }

        public IEnumerable<ISensorIdentifier> Sensors { get; private set; }

        public ReadSensorDataWorkflowState State {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        public bool IsBusy {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        /// <summary>
        /// Keyed by sensor serial number; a later read of the same serial replaces the earlier
        /// list, and entries are never removed here.
        /// </summary>
        public IDictionary<string, List<SensorReading>> SensorReadings { get; }

        public ICommand QueryDevice { get; }

        private string _currentStepStatus;
        public string CurrentStepStatus {
            get => _currentStepStatus;
            private set => SetProperty(ref _currentStepStatus, value);
        }

        private double _currentStepProgress;
        public double CurrentStepProgress {
            get => _currentStepProgress;
            private set => SetProperty(ref _currentStepProgress, value);
        }

        /// <summary>
        /// Sensors may be null or empty, in which case the first query discovers them from the
        /// device and stores the result back into Sensors.
        /// </summary>
        public ReadSensorDataViewModel(
            ILocalizationService localizationService,
            ISnackbar.Factory snackbarFactory,
            ICommandFactory commandFactory,
            INfcAdapter nfcAdapter,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IESeriesNfcDeviceService deviceService,
            IToast.Factory toastFactory,
            string deviceSerialNumber,
            IEnumerable<ISensorIdentifier> sensors,
            INotificationHelper notificationHelper
        ) : base(localizationService, snackbarFactory, commandFactory) {
            // Sensor networks are E-series units and WSN sensors, which speak V1, whatever unit was read before.
            ESeriesParserFactory.SetVersion(1);
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _toastFactory = toastFactory;
            _notificationHelper = notificationHelper;

            DeviceSerialNumber = deviceSerialNumber;
            Sensors = sensors;

            SensorReadings = new Dictionary<string, List<SensorReading>>();

            QueryDevice = commandFactory.Create(OnQueryDevice);
        }

        private async Task OnQueryDevice(CancellationToken cancellationToken) {
            // Progress denominator: two fixed steps (search, device info) plus one per sensor;
            // with no sensors known it starts at four and grows once discovery returns. E.g. three
            // sensors give 5 steps, shown as 0/5, 1/5, then 2/5, 3/5 and 4/5 for the sensors, then
            // 1.0.
            double numSteps = Sensors != null && Sensors.Any() ? 2 + Sensors.Count() : 4;
            int progress = 0;
            bool succeeded = false;

            CurrentStepProgress = 0.0;
            CurrentStepStatus = null;

            // Clears any message left from an earlier run, so the Notification checks further down
            // only see messages raised by this run.
            DismissNotification();

            // Every failure path restores this value.
            var previousState = State;
            State = ReadSensorDataWorkflowState.QueryingDevice;

            // The run is bounded to 120 seconds and also ends if the caller's token or the
            // workflow's own token is cancelled; from here on every awaited call uses the linked
            // token.
            var deviceNfTimeout = new CancellationTokenSource(TimeSpan.FromSeconds(120));
            var cts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, deviceNfTimeout.Token, WorkflowCancellationToken);
            cancellationToken = cts.Token;

            try {
                IsBusy = true;

                // progress is an int but numSteps is a double, so this is real division and the
                // value stays within 0 to 1.
                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_SearchingForDevice");

                if (!_nfcAdapter.IsAvailable()) {
                    Log.Error("NFC is not availble or enabled");
                    await _notificationHelper.ShowNFCUnavailableError();
                    State = previousState;
                    // This early return skips the generic error message at the end, because the
                    // NFC-unavailable notice has already been shown.
                    return;
                }

                var device = await _nfcAdapter.FindAndConnect(cancellationToken);
                var eSeries = _eSeriesNfcDeviceFactory(device);

                CurrentStepProgress = progress++ / numSteps;
                CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");

                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);
                if(unitInfo == null) {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                }
                // A connected tag that is not a device model fails the run with the model message
                // shown first, so the final generic message is not added.
                if (!Core.NFC.Models.UnitInfo.Models.IsDevice(unitInfo.Model)) {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnexpectedConnection_UnexpectedModel_E5"));
                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device type ({unitInfo.Model})");
                }

                if (unitInfo.SerialNumber != DeviceSerialNumber) {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo.SerialNumber, DeviceSerialNumber));

                    throw new Core.NFC.Exceptions.UnexpectedNfcConnectionException($"Connected to unexpected device ({unitInfo.SerialNumber})");
                }

                // Discovery step: the progress for it takes the third of the four initial steps,
                // then numSteps grows by the sensor count. E.g. two found sensors give 2/4, then
                // 3/6 and 4/6 for the sensors. An empty result only shows a notice, and the run
                // still completes.
                if (Sensors == null || !Sensors.Any()) {
                    CurrentStepProgress = progress++ / numSteps;
                    CurrentStepStatus = LocalizationService.GetString("Sensors_Status_ValidatingNetwork");

                    Sensors = await _deviceService.GetConnectedSensors(eSeries, cancellationToken);
                    numSteps += Sensors.Count();

                    if (!Sensors.Any()) {
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnableToFindSensorsInNetwork"));
                    }
                }

                foreach (var sensor in Sensors) {
                    Log.Information($"Connected to {sensor.Model} {sensor.SerialNumber} (Component: {sensor.DeviceIdentifier.Component}, Instance: {sensor.DeviceIdentifier.Instance}, LocationPrefix: {sensor.DeviceIdentifier.LocationPrefix}, LocationNumber: {sensor.DeviceIdentifier.LocationNumber})");
                }

                // Sensors are read in model order, one progress step each.
                foreach (var sensor in Sensors.OrderBy(x => x.Model)) {
                    CurrentStepProgress = progress++ / numSteps;
                    // Uses a model-specific status text and falls back to the generic one when the
                    // lookup for that model yields null.
                    CurrentStepStatus = LocalizationService.GetString($"Sensors_Status_ReadingSensorValues_{sensor.Model}") ??
                                        LocalizationService.GetString("Sensors_Status_ReadingSensorValues");

                    IEnumerable<SensorReading> readings = null;
                    try {
                        // Only models 401 and 413 (proximity) and 414 and 415 (analog) are read;
                        // any other model leaves readings null and stores nothing.
                        switch(sensor.Model) {
                            case "401":
                            case "413":
                                readings = await _deviceService.GetProximityData(eSeries, sensor.DeviceIdentifier, cancellationToken);
                                break;
                            case "414":
                            case "415":
                                readings = await _deviceService.GetAnalogData(eSeries, sensor.DeviceIdentifier, cancellationToken);
                                break;
                        }
                    } catch (Exception e) {
                        Log.Error(e, "Unable to read sensor data");
                        ShowNotification(LocalizationService.GetString("Sensors_Snackbar_UnableToReadSensorValue"));
                        // Rethrown after showing the specific message, so the outer handlers
                        // restore State and reset the adapter without replacing that message.
                        throw;
                    }

                    if(readings != null) {
                        SensorReadings[sensor.SerialNumber] = readings?.ToList();
                    }
                }

                CurrentStepProgress = 1.0;
                State = ReadSensorDataWorkflowState.QueriedDevice;
                // Complete runs only after State has reached QueriedDevice, and before succeeded
                // is set.
                Complete.Execute(this);
                succeeded = true;
            } catch(TaskCanceledException e) {
                Log.Error(e, "Timed out trying to configure device");
                State = previousState;

                // Resets the adapter so the next query starts from a fresh NFC search.
                _nfcAdapter.Reset();

                cts.Cancel();
            } catch(Core.NFC.Exceptions.NfcCommuncicationException e) {
                Log.Error(e, "NFC Communication Error");
                State = previousState;
                cts.Cancel();

                // Keeps a more specific message that was already shown, such as a sensor read
                // failure, in place of the NFC fallback.
                if(Notification == null) {
                    ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericErrorNFC"));
                }

                _nfcAdapter.Reset();
            } catch(Exception e) {
                Log.Error(e, "Unable to configure device");
                State = previousState;

                _nfcAdapter.Reset();

                cts.Cancel();
            } finally {
                // Runs on every path, including the early return, so the busy indicator is always
                // cleared.
                IsBusy = false;
            }

            // A run that did not succeed is a failure; the generic message appears only if nothing more
            // specific was shown, e.g. after a timeout, which sets no message itself.
            if(!succeeded && Notification == null) {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
            }
        }

        /// <summary>
        /// Creates the view model from a device serial number and an optional sensor list; the
        /// other constructor arguments are not part of this delegate, and `new` hides a Factory of
        /// the same name in the base type.
        /// </summary>
        public new delegate ReadSensorDataViewModel Factory(string deviceSerialNumber, IEnumerable<ISensorIdentifier> sensors);
    }
}
