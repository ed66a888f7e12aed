/*
 * Hosts one account's screens in a Xamarin.Forms Shell. The constructor runs InitializeComponent
 * first, so the XAML-defined _devicesItem exists, then binds a freshly built view model and queues
 * that account's device list page into it. Some back presses are consumed, and the Manage Accounts
 * menu item hands navigation to the account list.
 */
using System;
using System.Linq;
using Pelvario.DeviceInstaller.UI.Pages.Devices;
using Pelvario.DeviceInstaller.UI.ViewModels.Accounts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountShell : Shell
    {
        public delegate AccountShell Factory(int accountId);

        public AccountShellViewModel ViewModel { get; }

        public AccountShell(int accountId, AccountShellViewModel.Factory viewModelFactory, DeviceListPage.Factory deviceListPageFactory)
        {
            InitializeComponent();

            // One instance serves as both the binding context and the public ViewModel.
            BindingContext = ViewModel = viewModelFactory();

            UpdateDevicesItem(deviceListPageFactory(accountId));
        }

        protected override bool OnBackButtonPressed()
        {
            // An empty stack or a null top entry makes LastOrDefault return null; returning true
            // then marks the press handled, so the default back behaviour is skipped.
            if (Navigation.NavigationStack.LastOrDefault() is null)
            {
                return true;
            }
            return base.OnBackButtonPressed();
        }

        private void UpdateDevicesItem(DeviceListPage page)
        {
            // The assignment is queued on the main thread, so it may run after the constructor
            // returns.
            Device.BeginInvokeOnMainThread(() => _devicesItem.Content = page);
        }

        private void MenuItem_ManageAccounts_Clicked(object sender, EventArgs e)
        {
            App.NavigateTo_AccountList();
        }
    }
}
