/*
 * Lets the user pick a BogieIQ's bogie position on the side chosen earlier. When its view model
 * reports the install saved, it closes the install pages and returns to the device's page.
 */
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    /// <summary>
    /// Picks a BogieIQ's position (A to F) on the chosen side and installs it there.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetBogieIDPage : BasePage
    {
        public delegate SetBogieIDPage Factory(string selectedSide, string serialNumber, string assetName);

        public SetBogieIDPage(SetBogieIDViewModel.Factory viewModelFactory, string selectedSide, string serialNumber, string assetName)
        {
            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory(selectedSide, serialNumber, assetName);
            // Uses the navigation resolved from the dependency service rather than this page's own
            // Navigation, because PopToDeviceDetail takes this page off the stack.
            ViewModel.Saved += async (sender, e) => await BIQConfirmationPage.PopToDeviceDetail(DependencyService.Resolve<INavigation>());
        }

        public SetBogieIDViewModel ViewModel { get; }
    }
}
