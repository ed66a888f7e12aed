/*
 * Waits for an NFC tag, reads the unit's info and publishes it through the shared messages for the
 * pages that follow. Scan runs when the page appears with no unit and no scan running, and is
 * cancelled when the page goes away. It repeats the adapter's search until a tag connects. It then
 * reads the unit info, trying messaging version 1 first and falling back to version 2. Once a unit
 * is read, HasUnit turns true.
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
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Pages
{
    /// <summary>
    /// The start page: waits for an NFC tag and reads the unit's info, which it passes on through
    /// the shared messages. From there the user goes on to the app, or commissions or configures
    /// that unit.
    /// </summary>
    public class TagScanningPageViewModel : BaseViewModel
    {
        private readonly IMessages _messages;
        private readonly INfcAdapter _nfcAdapter;
        private readonly IESeriesNfcDevice.Factory _eSeriesNfcDeviceFactory;
        private readonly IESeriesNfcDeviceService _deviceService;
        private readonly ILocalizationService _localizationService;
        private readonly INotificationHelper _notificationHelper;

        private string _status;
        private UnitInfo _unitInfo;
        private bool _isBusy;

        public TagScanningPageViewModel(
            IMessages messages,
            INfcAdapter nfcAdapter,
            IESeriesNfcDevice.Factory eSeriesNfcDeviceFactory,
            IESeriesNfcDeviceService deviceService,
            ILocalizationService localizationService,
            INotificationHelper notificationHelper,
            ICommandFactory commandFactory)
        {
            _messages = messages;
            _nfcAdapter = nfcAdapter;
            _eSeriesNfcDeviceFactory = eSeriesNfcDeviceFactory;
            _deviceService = deviceService;
            _localizationService = localizationService;
            _notificationHelper = notificationHelper;

            Scan = commandFactory.Create(OnScan);
            // Continue hands over to the app's main navigation; the other two commands push a page
            // on the running App.
            Continue = commandFactory.Create(App.InitializeNavigation);
            CommissionNewDevice = commandFactory.Create(() => ((App)Application.Current).PushCommissionNewDevice());
            DeviceConfiguration = commandFactory.Create(() => ((App)Application.Current).PushDeviceConfiguration());
        }

        public string Status
        {
            get => _status;
            set => SetProperty(ref _status, value);
        }

        public UnitInfo UnitInfo
        {
            get => _unitInfo;
            private set
            {
                // HasUnit is derived from UnitInfo, so its change is raised here, and only when
                // UnitInfo really changes.
                if (SetProperty(ref _unitInfo, value))
                    OnPropertyChanged(nameof(HasUnit));
            }
        }

        public bool HasUnit => UnitInfo != null;

        public bool IsBusy
        {
            get => _isBusy;
            set => SetProperty(ref _isBusy, value);
        }

        public ICommand Scan { get; }
        public ICommand Continue { get; }
        public ICommand CommissionNewDevice { get; }
        public ICommand DeviceConfiguration { get; }

        public override void OnAppearing()
        {
            // A unit already read is kept when the page comes back, so returning from a pushed
            // page does not start a new scan.
            if (!HasUnit && !IsBusy)
                Scan.Execute(null);
        }

        /// <summary>
        /// The scan is cancelled when the page goes away; OnAppearing starts it again if no unit
        /// was read.
        /// </summary>
        public override void OnDisappearing() => Scan.Cancel();

        /// <summary>
        /// E-series units and sensors speak messaging version 1, BogieIQ and WagonIQ version 2.
        /// The model is not known before the unit answers, so version 1 is tried first.
        /// </summary>
        private async Task<UnitInfo> ReadUnitInfo(INfcDevice device, CancellationToken cancellationToken)
        {
            try
            {
                // The version is a static setting shared with the other pages, which set it again
                // from the model before their own reads. A new wrapper is made for each attempt,
                // after its version is set.
                ESeriesParserFactory.SetVersion(1);
                var unitInfo = await _deviceService.GetUnitInfo(_eSeriesNfcDeviceFactory(device), cancellationToken);
                if (unitInfo != null)
                    return unitInfo;
            }
            catch (Exception e) when (!cancellationToken.IsCancellationRequested)
            {
                // Only failures while the scan is still live fall through to version 2; a
                // cancellation propagates to OnScan. A null answer in version 1 also falls
                // through.
                Log.Information(e, "No answer in messaging version 1");
            }

            ESeriesParserFactory.SetVersion(2);
            return await _deviceService.GetUnitInfo(_eSeriesNfcDeviceFactory(device), cancellationToken);
        }

        /// <summary>
        /// Waits for a tag until one is read or the page goes away; each search of the adapter
        /// ends after 15 seconds, so it is started again.
        /// </summary>
        private async Task OnScan(CancellationToken cancellationToken)
        {
            if (!_nfcAdapter.IsAvailable())
            {
                await _notificationHelper.ShowNFCUnavailableError();
                return;
            }

            IsBusy = true;
            UnitInfo = null;
            Status = _localizationService.GetString("TagScanning_Status_Waiting");
            try
            {
                INfcDevice device = null;
                // A null device, or an OperationCanceledException while the token is still live,
                // is taken as a search that ended without a tag, and the search starts again. For
                // example, two empty searches and a tag on the third mean three calls.
                while (device == null)
                {
                    try
                    {
                        device = await _nfcAdapter.FindAndConnect(cancellationToken);
                    }
                    catch (OperationCanceledException) when (!cancellationToken.IsCancellationRequested)
                    {
                    }
                }

                Status = _localizationService.GetString("TagScanning_Status_Reading");
                var unitInfo = await ReadUnitInfo(device, cancellationToken);
                // No info in either version is turned into an error so that it takes the log,
                // reset and failed-status path below.
                if (unitInfo == null)
                    throw new InvalidOperationException("No unit info");

                // Sending before setting UnitInfo means the shared messages already hold this unit
                // by the time HasUnit turns true.
                _messages.Send(unitInfo);
                UnitInfo = unitInfo;
                Status = _localizationService.FormatString("TagScanning_Status_Read", unitInfo.SerialNumber, unitInfo.Model);
            }
            catch (OperationCanceledException) when (cancellationToken.IsCancellationRequested)
            {
                // A cancelled scan is not treated as an error: nothing is logged, the adapter is
                // not reset, and the status is emptied.
                Status = string.Empty;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to read the unit");
                // After any other failure the scan does not restart on its own; it runs again only
                // when the page reappears or Scan is executed.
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
