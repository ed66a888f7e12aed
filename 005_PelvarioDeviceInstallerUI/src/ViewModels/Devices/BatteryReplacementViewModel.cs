/*
 * Drives the battery-replacement screen as a state machine held in State. Each tap of
 * ButtonTappedCommand runs the check for the current state and moves on only when the check
 * passes. A failed check leaves State as it was and shows a snackbar, so the next tap retries the
 * same step. Typed or scanned serial numbers arrive through SearchQuery, which is cleared after
 * each accepted entry. The NFC checks and the server call set IsBusy, and the NFC checks also
 * drive the progress fields. The account and workspace are read once from preferences when the
 * object is constructed.
 */
using System;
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
using Pelvario.DeviceInstaller.UI.Services;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// Replacing the battery of a unit, one step per tap of the step's button: review the manual,
    /// verify the unit over NFC, scan the old battery, uninstall it, scan the new battery, scan the
    /// unit's serial label, verify the unit again over NFC; the new battery is then recorded on the
    /// server and diagnostics follow.
    /// </summary>
    public class BatteryReplacementViewModel : Sensors.SensorWorkflowViewModel
    {
        /// <summary>
        /// Autofac delegate factory: the caller passes the unit's serial number and the container
        /// supplies the other constructor arguments.
        /// </summary>
        public delegate BatteryReplacementViewModel Factory(string serialNumber);

        /// <summary>
        /// The unit being serviced. It is compared ignoring case against typed text, but compared
        /// exactly against the serial number read over NFC.
        /// </summary>
        private readonly string _serialNumber;
        /// <summary>
        /// Captured at construction, so preference changes made later do not reach this workflow or
        /// RecordBattery.
        /// </summary>
        private readonly int _accountId;
        private readonly string _workspace;
        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly IDevicesApiClient _devicesApiClient;
        private readonly INotificationHelper _notificationHelper;
        private BatteryReplacementWorkflowState _state;
        private string _searchQuery;
        /// <summary>
        /// Only shown on the page; RecordBattery sends the new battery number, not this one.
        /// </summary>
        private string _oldBatterySerialNumber;
        /// <summary>
        /// Set in the ScanNewSerialNumber step and sent to the server in the final step.
        /// </summary>
        private string _newBatterySerialNumber;
        private bool _showProgress;
        private double _currentStepProgress;
        private string _statusText;
        private bool _isBusy;

        public BatteryReplacementViewModel(
            string serialNumber,
            ILocalizationService localizationService,
            ISnackbar.Factory snackbarFactory,
            ICommandFactory commandFactory,
            INfcAdapter nfcAdapter,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IESeriesNfcDeviceService deviceService,
            IDevicesApiClient devicesApiClient,
            INotificationHelper notificationHelper,
            IPreferences preferences)
            : base(localizationService, snackbarFactory, commandFactory)
        {
            _serialNumber = serialNumber;
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _devicesApiClient = devicesApiClient;
            _notificationHelper = notificationHelper;
            _accountId = preferences.SelectedAccountId;
            _workspace = preferences.Workspace;

            ButtonTappedCommand = commandFactory.Create(OnButtonTapped);
        }

        public ICommand ButtonTappedCommand { get; }

        /// <summary>
        /// Only OnButtonTapped moves the state; the page shows whichever step State holds.
        /// </summary>
        public BatteryReplacementWorkflowState State { get => _state; private set => SetProperty(ref _state, value); }

        public string SearchQuery { get => _searchQuery; set => SetProperty(ref _searchQuery, value); }

        public string OldBatterySerialNumber { get => _oldBatterySerialNumber; set => SetProperty(ref _oldBatterySerialNumber, value); }

        public bool ShowProgress { get => _showProgress; private set => SetProperty(ref _showProgress, value); }

        public double CurrentStepProgress { get => _currentStepProgress; private set => SetProperty(ref _currentStepProgress, value); }

        public string StatusText { get => _statusText; private set => SetProperty(ref _statusText, value); }

        public bool IsBusy { get => _isBusy; private set => SetProperty(ref _isBusy, value); }

        private async Task OnButtonTapped()
        {
            switch (State)
            {
                case BatteryReplacementWorkflowState.ReviewManual:
                    State = BatteryReplacementWorkflowState.VerifyDeviceSerialNumber;
                    break;
                case BatteryReplacementWorkflowState.VerifyDeviceSerialNumber:
                    // VerifyDevice returns false on every failure, including cancellation, so the
                    // step stays put until a later tap succeeds.
                    if (await VerifyDevice())
                    {
                        State = BatteryReplacementWorkflowState.ScanBatterySerialNumber;
                    }
                    break;
                case BatteryReplacementWorkflowState.ScanBatterySerialNumber:
                    // The old and new batteries go through the same format check and error
                    // message.
                    if (TakeBatterySerialNumber(out var oldBattery))
                    {
                        OldBatterySerialNumber = oldBattery;
                        State = BatteryReplacementWorkflowState.UninstallBattery;
                    }
                    break;
                case BatteryReplacementWorkflowState.UninstallBattery:
                    // This step has no check: the tap itself confirms that the old battery is out.
                    State = BatteryReplacementWorkflowState.ScanNewSerialNumber;
                    break;
                case BatteryReplacementWorkflowState.ScanNewSerialNumber:
                    if (TakeBatterySerialNumber(out var newBattery))
                    {
                        _newBatterySerialNumber = newBattery;
                        State = BatteryReplacementWorkflowState.ScanDeviceSerialNumber;
                    }
                    break;
                case BatteryReplacementWorkflowState.ScanDeviceSerialNumber:
                    // The text is trimmed and compared ignoring case, so " abc123 " matches a unit
                    // "ABC123". A null SearchQuery never matches.
                    if (_serialNumber.Equals(SearchQuery?.Trim(), StringComparison.OrdinalIgnoreCase))
                    {
                        DismissNotification();
                        SearchQuery = string.Empty;
                        State = BatteryReplacementWorkflowState.VerifyDeviceSerialNumberLabel;
                    }
                    else
                    {
                        // The format arguments are the entered text first, then the expected
                        // serial number.
                        ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", SearchQuery, _serialNumber));
                    }
                    break;
                case BatteryReplacementWorkflowState.VerifyDeviceSerialNumberLabel:
                    // The && short-circuits, so the battery is recorded only after NFC
                    // verification passes. If recording fails, the next tap verifies over NFC
                    // again before it retries.
                    if (await VerifyDevice() && await RecordBattery())
                    {
                        // No case handles GoToDiagnostics, so taps after this point do nothing
                        // here.
                        State = BatteryReplacementWorkflowState.GoToDiagnostics;
                    }
                    break;
            }
        }

        /// <summary>
        /// Takes the typed or scanned battery serial number when it has the battery format.
        /// </summary>
        private bool TakeBatterySerialNumber(out string batterySerialNumber)
        {
            batterySerialNumber = SearchQuery?.Trim();
            // An empty entry and an entry in the wrong format get the same generic error.
            if (string.IsNullOrEmpty(batterySerialNumber) || !UnitInfo.BatterySerialNumberRegex.IsMatch(batterySerialNumber))
            {
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                return false;
            }

            // Clears any earlier error and empties the entry field, so the next step starts blank.
            DismissNotification();
            SearchQuery = string.Empty;
            return true;
        }

        /// <summary>
        /// Finds the unit over NFC and checks that it is the unit being serviced.
        /// </summary>
        private async Task<bool> VerifyDevice()
        {
            // Returns before the try block, so the busy and progress flags are never set and the
            // adapter is not reset on this path.
            if (!_nfcAdapter.IsAvailable())
            {
                await _notificationHelper.ShowNFCUnavailableError();
                return false;
            }

            DismissNotification();
            // Read once, so the connect and the read that follows share the same token.
            var cancellationToken = WorkflowCancellationToken;

            try
            {
                IsBusy = true;
                ShowProgress = true;
                // Progress moves 0, then 0.5 after connecting, then 1 once the serial number
                // matches.
                CurrentStepProgress = 0;
                StatusText = LocalizationService.GetString("Sensors_Status_SearchingForDevice");
                var nfcDevice = await _nfcAdapter.FindAndConnect(cancellationToken);
                // Batteries are replaced in E4/E5 units only, which speak V1.
                ESeriesParserFactory.SetVersion(1);
                // SetVersion changes static state shared by every parser; it is set before the
                // wrapper is built and used.
                var eSeries = _eSeriesNfcDeviceFactory(nfcDevice);

                CurrentStepProgress = 0.5;
                StatusText = LocalizationService.GetString("Sensors_Status_ReadingDeviceInfo");
                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);
                // This is an exact, case-sensitive comparison. When no unit info comes back, the
                // message shows a null serial number.
                if (unitInfo == null || !_serialNumber.Equals(unitInfo.SerialNumber))
                {
                    ShowNotification(LocalizationService.FormatString("Sensors_Snackbar_UnexpectedConnection_UnexpectedSerialNumber_Format", unitInfo?.SerialNumber, _serialNumber));
                    return false;
                }

                CurrentStepProgress = 1;
                return true;
            }
            catch (OperationCanceledException)
            {
                // Cancellation ends the step quietly, without a snackbar.
                return false;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to verify device {SerialNumber}", _serialNumber);
                // A communication failure gets its own message; any other error gets the generic
                // NFC message.
                ShowNotification(LocalizationService.GetString(e is NfcCommuncicationException
                    ? "Sensors_Snackbar_Connection_Error_During_Communication"
                    : "Sensors_Snackbar_GenericErrorNFC"));
                return false;
            }
            finally
            {
                // Finally also runs on the early returns inside the try block, so every exit after
                // the availability check clears the busy state and resets the adapter.
                IsBusy = false;
                ShowProgress = false;
                StatusText = string.Empty;
                _nfcAdapter.Reset();
            }
        }

        /// <summary>
        /// Records the new battery of the unit on the server.
        /// </summary>
        private async Task<bool> RecordBattery()
        {
            try
            {
                IsBusy = true;
                // A cancelled token surfaces here as an ordinary exception: it is logged and shows
                // the generic error.
                await _devicesApiClient.InstallBatteryAsync(_accountId, _workspace, _serialNumber, _newBatterySerialNumber, WorkflowCancellationToken);
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to record the new battery of {SerialNumber}", _serialNumber);
                ShowNotification(LocalizationService.GetString("Sensors_Snackbar_GenericError"));
                return false;
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
