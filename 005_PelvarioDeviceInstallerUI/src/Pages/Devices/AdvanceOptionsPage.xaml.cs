using System;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    /// <summary>
    /// A device's advanced options: reset, diagnostics (when the feature flag shows them) and
    /// battery replacement (E4 and E5).
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AdvanceOptionsPage : BasePage
    {
        public delegate AdvanceOptionsPage Factory(string serialNumber, string model, DateTime lastReportedIn, DateTime lastResetDate);

        public AdvanceOptionsPage(AdvancedOptionsViewModel.Factory viewModelFactory, string serialNumber, string model, DateTime lastReportedIn, DateTime lastResetDate)
        {
            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory(serialNumber, model, lastReportedIn, lastResetDate);
        }

        public AdvancedOptionsViewModel ViewModel { get; }
    }
}
