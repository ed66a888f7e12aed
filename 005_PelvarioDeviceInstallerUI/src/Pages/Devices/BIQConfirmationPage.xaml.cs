using System;
using System.Linq;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    /// <summary>
    /// Asks whether a BogieIQ goes on a bogie: yes goes on to the install side, no installs it on
    /// the wagon. Once installed the user is back on the device's page.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class BIQConfirmationPage : BasePage
    {
        public delegate BIQConfirmationPage Factory(string serialNumber, string assetName);

        private readonly SetInstallSidePage.Factory _setInstallSidePageFactory;
        private readonly string _serialNumber;
        private readonly string _assetName;

        public BIQConfirmationPage(BIQConfirmationViewModel.Factory viewModelFactory, SetInstallSidePage.Factory setInstallSidePageFactory, string serialNumber, string assetName)
        {
            _setInstallSidePageFactory = setInstallSidePageFactory;
            _serialNumber = serialNumber;
            _assetName = assetName;

            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory(serialNumber, assetName);
            ViewModel.BIQConfirmationSet += async (sender, e) => await Navigation.PushAsync(_setInstallSidePageFactory(_serialNumber, _assetName));
            ViewModel.Saved += async (sender, e) => await PopToDeviceDetail(DependencyService.Resolve<INavigation>());
            ViewModel.BackEvent += async (sender, e) => await Navigation.PopAsync();
        }

        public BIQConfirmationViewModel ViewModel { get; }

        /// <summary>
        /// Closes the install pages (and the asset ID page under them) and refreshes the device's
        /// page. Takes the app's navigation: a popped page's own navigation no longer sees the stack.
        /// </summary>
        internal static async Task PopToDeviceDetail(INavigation navigation)
        {
            // The pages under the top one are removed first and the top one is popped last: once
            // popped, a page's own Navigation no longer reaches the stack.
            var pages = navigation.NavigationStack.ToList();
            for (var i = pages.Count - 2; i > 0 && !(pages[i] is DeviceDetailPage); i--)
                navigation.RemovePage(pages[i]);
            if (pages.Count > 1 && !(pages.Last() is DeviceDetailPage))
                await navigation.PopAsync();

            (pages.LastOrDefault(p => p is DeviceDetailPage) as DeviceDetailPage)?.ViewModel.Refresh.Execute(false);
        }
    }
}
