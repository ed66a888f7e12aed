/*
 * Reads a unit's info and its manager network settings over NFC and exposes them for display. When
 * the page appears, a read starts unless a network ID is already known or a read is running. When
 * the page goes away, the read is cancelled. Each read connects to a tag and sets the parser's
 * messaging version from the model known so far. It then asks the NFC service for the unit info
 * and then the network info, filling UnitInfo, NetworkId and JoinKey.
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
    /// Shows the unit's info and its network settings as the NFC service reads them from the unit
    /// the tag-scanning page read.
    /// </summary>
    public class DeviceConfigurationPageViewModel : BaseViewModel
    {
        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationHelper _notificationHelper;

        private UnitInfo _unitInfo;
        private string _networkId;
        private string _joinKey;
        private string _status;
        private bool _isBusy;

        public DeviceConfigurationPageViewModel(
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

            // The unit from the shared messages is only the starting value. Its model picks the
            // messaging version for the first read, and each read replaces it.
            UnitInfo = messages.Latest<UnitInfo>();
            Read = commandFactory.Create(OnRead);
        }

        public UnitInfo UnitInfo
        {
            get => _unitInfo;
            private set => SetProperty(ref _unitInfo, value);
        }

        public string NetworkId
        {
            get => _networkId;
            private set => SetProperty(ref _networkId, value);
        }

        public string JoinKey
        {
            get => _joinKey;
            private set => SetProperty(ref _joinKey, value);
        }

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

        public ICommand Read { get; }

        public override void OnAppearing()
        {
            // NetworkId stays null until a read returns network info. So a failed or empty read is
            // tried again each time the page appears, while a successful one is not repeated.
            if (NetworkId == null && !IsBusy)
                Read.Execute(null);
        }

        public override void OnDisappearing() => Read.Cancel();

        private async Task OnRead(CancellationToken cancellationToken)
        {
            if (!_nfcAdapter.IsAvailable())
            {
                await _notificationHelper.ShowNFCUnavailableError();
                return;
            }

            IsBusy = true;
            Status = _localizationService.GetString("TagScanning_Status_Reading");
            try
            {
                var device = await _nfcAdapter.FindAndConnect(cancellationToken);
                // The model of the current UnitInfo is used before the read below replaces it, so
                // a later read picks the version from the last unit read.
                ESeriesParserFactory.SetVersion(Core.NFC.Models.UnitInfo.Models.GetMessagingVersion(UnitInfo.Model));
                var eSeries = _eSeriesNfcDeviceFactory(device);
                UnitInfo = await _deviceService.GetUnitInfo(eSeries, cancellationToken);
                var networkInfo = await _deviceService.GetManagerNetworkInfo(eSeries, cancellationToken);

                // No network info leaves NetworkId null.
                NetworkId = networkInfo?.NetworkId.ToString();
                // JoinKey holds no key, only a localised label saying whether the network info is
                // the default one or a custom one.
                JoinKey = _localizationService.GetString(NetworkInfo.IsDefault(networkInfo)
                    ? "DeviceConfiguration_Value_DefaultNetwork"
                    : "DeviceConfiguration_Value_CustomNetwork");
                Status = _localizationService.FormatString("TagScanning_Status_Read", UnitInfo?.SerialNumber, UnitInfo?.Model);
            }
            catch (Exception e)
            {
                // A failure, including cancellation through the token, keeps whatever values were
                // set before it. The adapter is reset and the failed status is shown.
                Log.Error(e, "Unable to read the unit's configuration");
                _nfcAdapter.Reset();
                Status = _localizationService.GetString("TagScanning_Status_Failed");
            }
            finally
            {
                IsBusy = false;
            }
        }
    }
}
