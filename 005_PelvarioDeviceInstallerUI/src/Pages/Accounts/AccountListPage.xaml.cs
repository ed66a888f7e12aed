using System;
using System.Linq;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Accounts;
using Pelvario.DeviceInstaller.UI.Views;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Events;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Device = Xamarin.Forms.Device;

namespace Pelvario.DeviceInstaller.UI.Pages.Accounts
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AccountListPage : BasePage
	{
		private readonly IPreferences _preferences;
		private readonly IAuthService _authService;
		private readonly IAccountsRepository _accountsRepo;

		public AccountListViewModel ViewModel { get; }
		public ICommand SelectAccount { get; }
		public IAsyncCommand<Account> ConfirmRemoveAccount { get; }

		private DateTime _selectionChangedTimestamp;

		public delegate AccountListPage Factory();

		public AccountListPage(
			IPreferences preferences,
			IAuthService authService,
			IAccountsRepository accountsRepo,
			AccountListViewModel.Factory viewModelFactory,
			ICommandFactory commandFactory)
		{
			_preferences = preferences;
			_authService = authService;
			_accountsRepo = accountsRepo;

			// The commands are assigned before InitializeComponent because they are get-only
			// properties with no change notification, and the XAML binds to them through _root.
			SelectAccount = commandFactory.Create<Account>(OnSelectAccount);
			ConfirmRemoveAccount = commandFactory.Create<Account>(OnConfirmRemoveAccount);

			InitializeComponent();

			BindingContext = ViewModel = viewModelFactory();
			ViewModel.AccountDeleted += ViewModel_AccountDeleted;
		}

		protected override bool OnBackButtonPressed()
		{
			// We want to prevent the back button from going back to the Activation Page.
			// To do that, we need to check if the user has selected an account already.
			var selectedAccountId = _preferences.SelectedAccountId;
			// With no account selected yet, returning false keeps the default back behaviour.
			if (selectedAccountId <= 0) return false;

			// They have have selected an account. Navigate them to that account page again, and return true to prevent the back button action.
			App.NavigateTo_Account(selectedAccountId)
				.ConfigureAwait(false);
			return true;
		}

		async void Accounts_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// There should only be 1 selected Account.
			var account = e.CurrentSelection.SingleOrDefault() as Account;
			if (account == null)
				return;

			// Offline selection is ignored here. The tap handler shows the offline notice.
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				return;
			
			// Save the timestamp of the selection event.
			// When the user clicks the Delete swipe view, this event will also be triggered.
			// By checking this later with the value from the SelectAccount command, we can ignore irrelevant calls.
			// Selecting the account that is already active does nothing here. Only the tap command
			// reopens it.
			if (account.Id != _preferences.SelectedAccountId)
			{
				_selectionChangedTimestamp = DateTime.UtcNow;
				await InitializeAndNavigateToAccount(account);
			}
		}

		private void AddAccount_Clicked(object sender, EventArgs e)
			=> NavigateTo_Activation();

		// If an Account is deleted, display a toast.
		// If all Accounts are deleted, navigate to the Activation page.
		private async void ViewModel_AccountDeleted(object sender, AccountDeletedEventArgs e)
		{
			await ShowToast_AccountRemoved(e.Account);

			if (!ViewModel.Accounts.Any())
			{
				// Activation is pushed before this page is removed, so going back from Activation
				// does not return to an empty list.
				await NavigateTo_Activation();
				Navigation.RemovePage(this);
			}
		}

		// If the action is delayed after the SelectionChanged event by a threshold, ignore it.
		// Otherwise continue with normal navigation.
		private async Task OnSelectAccount(Account account)
		{
			// A tap command arriving within 250 ms of a SelectionChanged event is dropped, because
			// that event has already started navigation and the account would otherwise open
			// twice. The timestamp starts at DateTime's default value, so a first tap is never
			// dropped.
			if ((DateTime.UtcNow - _selectionChangedTimestamp).TotalMilliseconds < 250)
				return;
			
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
				return;

			await InitializeAndNavigateToAccount(account);
		}

		private async Task OnConfirmRemoveAccount(Account account)
		{
			// A popup that throws is logged and counts as not confirmed, so nothing is deleted.
			var confirmed = await ShowPopup_RemoveExpiredAccount(account);
			if (!confirmed) return;

			((System.Windows.Input.ICommand)ViewModel.Delete).Execute(account);
		}

		private async Task InitializeAndNavigateToAccount(Account account)
		{
			IsBusy = true;

			// If the account is expired, make sure the auth token is updated for this account.
			var authTokenValid = !account.IsExpired || await _authService.Init(account.Id);

			if (!authTokenValid)
			{
				((System.Windows.Input.ICommand)ConfirmRemoveAccount).Execute(account);
				IsBusy = false;
				return;
			}

			var navigated = await App.NavigateTo_Account(account.Id);
			// IsBusy is reset only on failure. After a successful navigation the busy state is
			// left set.
			if (!navigated)
			{
				// Marked expired, the account is selected again through the expired branch above.
				_accountsRepo.SetAccountExpired(account.Id, true);
				App.ShowToast_AccountExpired();
				ViewModel.Refresh.Execute(this); // Refresh the screen after navigation fails
				IsBusy = false;
			}
		}

		internal static async Task NavigateTo_Activation(INavigation navigation, ActivationPage.Factory activationPageFactory)
		{
			var page = activationPageFactory();
			await navigation.PushAsync(page);
		}

		internal static Task NavigateTo_Activation()
			=> NavigateTo_Activation(DependencyService.Resolve<INavigation>(), DependencyService.Resolve<ActivationPage.Factory>());

		internal static async Task ShowToast_AccountRemoved(
			Account account,
			IToast.Factory toastFactory,
			ILocalizationService localizationService)
		{
			// Building and showing the toast on the main thread lets callers await this from any
			// thread.
			await Device.InvokeOnMainThreadAsync(() =>
			{
				var message = localizationService.FormatString(
					"AccountList_Toast_AccountRemoved_Format",
					account.Name);
				var toast = toastFactory(message, IToast.Duration.Long);
				toast.Show();
			});
		}

		internal static Task ShowToast_AccountRemoved(Account account)
			=> ShowToast_AccountRemoved(
				account,
				DependencyService.Resolve<IToast.Factory>(),
				DependencyService.Resolve<ILocalizationService>());

		internal static async Task<bool> ShowPopup_RemoveExpiredAccount(
			Account account,
			IPopupNavigation popupNavigation,
			ILocalizationService localizationService)
		{
			try
			{
				var popup = new ConfirmPopupPage(popupNavigation)
				{
					Heading = localizationService.GetString("AccountList_Popup_RemoveAccount_Heading"),
					Body = account.IsExpired
						? localizationService.FormatString("AccountList_Popup_RemoveAccount_Body_Format_Expired", account.Name)
						: localizationService.FormatString("AccountList_Popup_RemoveAccount_Body_Format", account.Name),
					ConfirmButton = localizationService.GetString("AccountList_Popup_RemoveAccount_Button"),
				};

				await popupNavigation.PushAsync(popup, true);
				return await popup.Task;
			}
			catch (Exception ex)
			{
				Log.Logger.Error(ex, "Error showing popup for expired account");
				return false;
			}
		}

		internal static Task<bool> ShowPopup_RemoveExpiredAccount(Account account)
			=> ShowPopup_RemoveExpiredAccount(
				account,
				DependencyService.Resolve<IPopupNavigation>(),
				DependencyService.Resolve<ILocalizationService>());

		private void TapGestureRecognizer_Tapped(object sender, System.EventArgs e)
		{
			// This only shows the offline notice. The SelectAccount command bound to the same tap
			// returns early when offline.
			if (Connectivity.NetworkAccess != NetworkAccess.Internet)
			{
				var toastFactory = DependencyService.Resolve<IToast.Factory>();
				var localizationService = DependencyService.Resolve<ILocalizationService>();
				
				Device.BeginInvokeOnMainThread(() =>
				{
					toastFactory(localizationService.GetString("Activation_Error_NoInternet"), IToast.Duration.Short).Show();
				});
			}
		}
	}
}
