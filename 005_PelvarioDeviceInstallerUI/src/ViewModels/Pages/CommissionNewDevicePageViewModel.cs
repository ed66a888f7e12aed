/*
 * Activates one unit over NFC, but only after checking that the tag in reach is the unit read
 * earlier. The expected unit is taken from the shared messages once, at construction. Activate
 * then connects to a tag, sets the parser's messaging version for that unit's model, and reads the
 * connected unit's info through the NFC service. It compares serial numbers, and only on a match
 * asks the service to ensure activation. Status, IsBusy and IsActivated report each step.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Messages;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.NFC;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Helpers;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Pages
{
    /// <summary>
    /// Activates the unit the tag-scanning page read, through the NFC service; another unit on
    /// the phone is refused.
    /// </summary>
    public class CommissionNewDevicePageViewModel : BaseViewModel
    {
        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationHelper _notificationHelper;

        private string _status;
        private bool _isBusy;
        private bool _isActivated;

        public CommissionNewDevicePageViewModel(
            IMessages messages,
            INfcAdapter nfcAdapter,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IESeriesNfcDeviceService deviceService,
            ILocalizationService localizationService,
            INotificationHelper notificationHelper,
            ICommandFactory commandFactory)
        {
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _localizationService = localizationService;
            _notificationHelper = notificationHelper;

            // Read once here: UnitInfo has no setter, so a unit scanned later does not change this
            // instance.
            UnitInfo = messages.Latest<UnitInfo>();
            Activate = commandFactory.Create(OnActivate);
        }

        public UnitInfo UnitInfo { get; }

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public bool IsActivated
        {
            get => _isActivated;
            set => SetProperty(ref _isActivated, value);
        }

        public ICommand Activate { get; }

        private async Task OnActivate(CancellationToken cancellationToken)
        {
            // Without NFC the user is only notified, and IsBusy and Status are left untouched.
            if (!_nfcAdapter.IsAvailable())
            {
                await _notificationHelper.ShowNFCUnavailableError();
                return;
            }

            IsBusy = true;
            Status = _localizationService.FormatString("CommissionNewDevice_Status_Activating", UnitInfo?.SerialNumber);
            try
            {
                var device = await _nfcAdapter.FindAndConnect(cancellationToken);
                // The version is set on the static factory before the device wrapper is made and
                // queried, so the reads below use the version that the expected unit's model maps
                // to.
                ESeriesParserFactory.SetVersion(Core.NFC.Models.UnitInfo.Models.GetMessagingVersion(UnitInfo.Model));
                var eSeries = _eSeriesNfcDeviceFactory(device);
                var unitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);
                // Any serial other than the expected one, or no info at all while a serial is
                // expected, ends the attempt here with a wrong-unit status naming both serials.
                // Activation is not tried, and finally still clears IsBusy.
                if (unitInfo?.SerialNumber != UnitInfo?.SerialNumber)
                {
                    Status = _localizationService.FormatString("CommissionNewDevice_Status_WrongUnit", unitInfo?.SerialNumber, UnitInfo?.SerialNumber);
                    return;
                }

                // The service's answer decides both IsActivated and which status text is shown.
                IsActivated = await _deviceService.EnsureActivated(eSeries, cancellationToken);
                Status = _localizationService.FormatString(IsActivated ? "CommissionNewDevice_Status_Activated" : "CommissionNewDevice_Status_Failed", unitInfo.SerialNumber);
            }
            catch (Exception e)
            {
                // Any failure, including cancellation through the token, is logged. The adapter is
                // reset for the next attempt, and the failed status names the expected serial.
                Log.Error(e, "Unable to activate the unit");
                _nfcAdapter.Reset();
                Status = _localizationService.FormatString("CommissionNewDevice_Status_Failed", UnitInfo?.SerialNumber);
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
