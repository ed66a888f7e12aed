/*
 * Backs a device's advanced-options screen. It exposes visibility flags for diagnostics and
 * battery replacement, a reset flag with the last reset date, and three commands that open the
 * reset, diagnostics or battery-replacement page for the same serial number and model. The
 * constructor sets everything up in order: it stores the values, builds the commands, sets battery
 * visibility from the model, reads the diagnostics flag and derives HasBeenReset. It then reads
 * the device record and, if that record has a reset date, replaces LastResetDate and derives
 * HasBeenReset again.
 */
using System;
using Pelvario.DeviceInstaller.Core.NFC.Models;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Other;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Pages.Devices;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class AdvancedOptionsViewModel : BaseViewModel
    {
        /// <summary>
        /// Callers supply these four per-device values; the other constructor parameters are not
        /// part of the delegate.
        /// </summary>
        public delegate AdvancedOptionsViewModel Factory(string serialNumber, string model, DateTime lastReportedIn, DateTime lastResetDate);

        private ICommandFactory _commandFactory;
        private bool _showDiagnostics = false;
        private bool _showBatteryReplacement = false;
        private bool _hasBeenReset = false;
        private DateTime _lastResetDate;
        private readonly ISplitService _splitService;
        private readonly IDevicesRepository _deviceRepo;
        private readonly string _serialNumber;
        private readonly string _model;
        private readonly DateTime _lastReportedIn;
        /// <summary>
        /// AccountId and Workspace are read once from preferences at construction and scope the
        /// device lookup in OnRefresh, so later preference changes do not reach this instance.
        /// </summary>
        protected int AccountId { get; }
        protected string Workspace { get; }

        /// <summary>
        /// Feature-flag name passed to the split service; only the treatment "on" shows
        /// diagnostics.
        /// </summary>
        private const string ShowDiagnosticsTreatment = "show_diagnostics";

        public AdvancedOptionsViewModel(ILocalizationService localizationService, ICommandFactory commandFactory, string serialNumber, string model,
            DateTime lastReportedIn, DateTime lastResetDate, ISplitService splitService, IPreferences preferences, IDevicesRepository devicesRepository)
        {
            _commandFactory = commandFactory;
            _serialNumber = serialNumber;
            _model = model;
            _lastReportedIn = lastReportedIn;
            LastResetDate = lastResetDate;
            _splitService = splitService;
            _deviceRepo = devicesRepository;
            AccountId = preferences.SelectedAccountId;
            Workspace = preferences.Workspace;
            // Each command wraps one of the navigation methods below.
            NavigateToResetCommand = _commandFactory.Create(NavigateToReset);
            NavigateToRunDiagnosticsCommand = _commandFactory.Create(NavigateToRunDiagnostics);
            NavigateToBatteryReplacementCommand = _commandFactory.Create(NavigateToBatteryReplacement);
            // Battery replacement is offered only for E4 or E5 models and stays fixed for the life
            // of the instance.
            ShowBatteryReplacement = UnitInfo.Models.IsE4(model) || UnitInfo.Models.IsE5(model);
            ShowDiagnosticsOption();
            // HasBeenReset reflects the date passed in, then the one OnRefresh reads.
            CheckLastResetDate();
            OnRefresh();
        }

        public ICommand NavigateToResetCommand { get; set; }
        public ICommand NavigateToRunDiagnosticsCommand { get; set; }
        public ICommand NavigateToBatteryReplacementCommand { get; set; }

        public bool ShowDiagnostics
        {
            get => _showDiagnostics;
            set => SetProperty(ref _showDiagnostics, value);
        }

        public bool ShowBatteryReplacement
        {
            get => _showBatteryReplacement;
            set => SetProperty(ref _showBatteryReplacement, value);
        }

        public bool HasBeenReset
        {
            get => _hasBeenReset;
            set => SetProperty(ref _hasBeenReset, value);
        }

        public DateTime LastResetDate 
        { 
            get => _lastResetDate;
            private set => SetProperty(ref _lastResetDate, value);
        }

        internal void ShowDiagnosticsOption()
        {
            try
            {
                // Any treatment other than "on", including unexpected strings, hides diagnostics.
                // If GetTreatment throws, the error is logged and ShowDiagnostics keeps its
                // previous value, which is false when called from the constructor.
                switch (_splitService.GetTreatment(ShowDiagnosticsTreatment))
                {
                    case "on":
                        ShowDiagnostics = true;
                        break;
                    case "off":
                    default:
                        ShowDiagnostics = false;
                        break;
                }
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to read diagnostics feature flag");
            }
        }

        internal void CheckLastResetDate()
        {
            // DateTime.MinValue marks a device that was never reset: a default(DateTime) date
            // gives false and any other date gives true.
            if (_lastResetDate == DateTime.MinValue)
            {
                HasBeenReset = false;
            }
            else
            {
                HasBeenReset = true;
            }
        }

        private void OnRefresh()
        {
            var deviceResource = _deviceRepo.GetDevice(AccountId, Workspace, _serialNumber);
            // A null reset date leaves the constructor's value and HasBeenReset unchanged.
            // Otherwise the stored date wins: for example, MinValue passed in and a date returned
            // turns HasBeenReset from false to true.
            if(deviceResource.Data.LastResetDate != null)
            {
                LastResetDate = (DateTime)deviceResource.Data.LastResetDate;
                CheckLastResetDate();
            }
        }

        /// <summary>
        /// Each navigation method resolves INavigation and the page factory from the Xamarin.Forms
        /// DependencyService when it is called, not at construction.
        /// </summary>
        private void NavigateToReset ()
        {
            var navigation = Xamarin.Forms.DependencyService.Resolve<Xamarin.Forms.INavigation>();
            var resetDeviceFactory = Xamarin.Forms.DependencyService.Resolve<ResetDevicePage.Factory>();

            // The push is started without awaiting it, so the command returns before navigation
            // completes.
            navigation.PushAsync(resetDeviceFactory.Invoke(_serialNumber, _model)).ConfigureAwait(false);
        }

        private void NavigateToRunDiagnostics()
        {
            var navigation = Xamarin.Forms.DependencyService.Resolve<Xamarin.Forms.INavigation>();
            var runDiagnosticsFactory = Xamarin.Forms.DependencyService.Resolve<RunDiagnosticsPage.Factory>();

            // Diagnostics and battery replacement also receive the last reported-in time, while
            // reset gets only the serial number and model.
            navigation.PushAsync(runDiagnosticsFactory.Invoke(_serialNumber, _model, _lastReportedIn)).ConfigureAwait(false);
        }

        private void NavigateToBatteryReplacement()
        {
            var navigation = Xamarin.Forms.DependencyService.Resolve<Xamarin.Forms.INavigation>();
            var batteryReplacementFactory = Xamarin.Forms.DependencyService.Resolve<BatteryReplacementPage.Factory>();

            navigation.PushAsync(batteryReplacementFactory.Invoke(_serialNumber, _model, _lastReportedIn)).ConfigureAwait(false);
        }

    }
}
