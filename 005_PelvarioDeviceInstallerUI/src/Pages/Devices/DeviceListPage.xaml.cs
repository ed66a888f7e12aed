/*
 * Shows the device list for one account and handles what the user does there. Tapping a device
 * opens its detail page, scanning a barcode fills the view model's search query and refreshes the
 * list, and view model errors become toasts or a return to the account list. The page remembers
 * the device it opened, so when the page appears again it refreshes that device and reloads the
 * devices that need updates. Static helpers take navigation, page factories, toast and
 * localization either as arguments or from DependencyService.
 */
namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
	using System;
	using System.Linq;
	using System.Threading;
	using System.Threading.Tasks;
	using Pelvario.DeviceInstaller.Core.Entities;
	using Pelvario.DeviceInstaller.Services;
	using Pelvario.DeviceInstaller.Services.Data;
	using Pelvario.DeviceInstaller.Services.Data.Remote;
	using Pelvario.DeviceInstaller.Services.Data.Resources;
	using Pelvario.DeviceInstaller.UI.Commands;
	using Pelvario.DeviceInstaller.UI.Models;
	using Pelvario.DeviceInstaller.UI.Services;
	using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
	using Pelvario.DeviceInstaller.UI.Views;
	using Serilog;
	using Xamarin.Essentials;
	using Xamarin.Forms;
	using Xamarin.Forms.Xaml;
	using Device = Pelvario.DeviceInstaller.Core.Entities.Device;
	using ICommand = Pelvario.DeviceInstaller.UI.Commands.ICommand;
	using Pelvario.DeviceInstaller.UI.Analytics;

	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class DeviceListPage : BasePage
	{
		/// <summary>
		/// Builds the page for an account id, which the constructor hands to the view model
		/// factory.
		/// </summary>
		public delegate DeviceListPage Factory(int accountId);

		/// <summary>
		/// Set when a device is tapped and cleared in OnAppearing once it has been refreshed; null
		/// means there is nothing to refresh.
		/// </summary>
		private Device _selectedDevice;

		public ICommand ScanBarcode { get; }
		public DeviceListViewModel ViewModel { get; }

		public DeviceListPage(int accountId, ICommandFactory commandFactory, DeviceListViewModel.Factory viewModelFactory)
		{
			this.ScanBarcode = commandFactory.Create(this.OnScanBarcode);

			this.InitializeComponent();

			this.BindingContext = this.ViewModel = viewModelFactory(accountId);
			// Failures reported by the view model's resources reach the user through
			// ViewModel_Error.
			this.ViewModel.Error += this.ViewModel_Error;
		}

		protected override async void OnAppearing()
		{
			base.OnAppearing();

			if (this._selectedDevice != null)
			{
				// Refresh device
				this.ViewModel.RefreshDevice.Execute(this._selectedDevice);
				// The field is cleared only after the update check finishes, so a later appearance
				// with no new tap refreshes nothing.
				await this.ViewModel.GetDevicesThatNeedUpdates();
				this._selectedDevice = null;
			}
		}

		protected override void OnDisappearing()
		{
			this._searchView.Unfocus();
			base.OnDisappearing();
		}

		private async void Devices_SelectionChanged(object sender, SelectionChangedEventArgs e)
		{
			// Goes on only when exactly one Device is selected, so the empty selection raised by
			// clearing SelectedItem below returns here.
			if (!(e.CurrentSelection.SingleOrDefault() is Device device))
				return;

			// Store off selected device so we can refresh it when we return from viewing/editing it
			this._selectedDevice = device;

			// Navigate to device
			await NavigateTo_DeviceDetail(device.SerialNumber, device.Model, device.LastReportedIn ?? DateTime.MinValue, device.Location, device.Side);
			// Clearing the selection lets the same device be tapped again.
			this._devices.SelectedItem = null;
		}

		private void ViewModel_Error(object sender, ResourceErrorEventArgs e)
		{
			// A 401 sends the user back to the account list, a network failure shows the
			// no-internet toast, and any other error shows a generic toast.
			if (e.Exception is ApiException aex && aex.StatusCode == 401)
			{
				// If an API fails with a 401 exception, it means our account is revoked and we can navigate back to the main page.
				App.ShowToast_AccountExpired();
				App.NavigateTo_AccountList();
			}
			else if (e.Exception is System.Net.Http.HttpRequestException)
			{
				// Assume lost internet connection
				ShowToast_NoIntenet();
			}
			else
			{
				// The exception is passed along, but the toast shows only the localized
				// "Toast_Error" text.
				ShowToast_Error(e.Exception);
			}
		}

		private void Help_Tapped(object sender, EventArgs e)
		{
			// Not awaited to prevent a 'freeze' when there is a delay in navigation for whatever reason...
			App.NavigateTo_About().ConfigureAwait(false);
		}

		/// <summary>
		/// Asks for camera permission only if it is not already granted. Once granted, it shows the
		/// scanner and uses the scanned text as the search query. Cancellation is logged as a
		/// warning and other exceptions as errors, so no exception leaves the command.
		/// </summary>
		private async Task OnScanBarcode(CancellationToken cancellationToken)
		{
			// Ask for camera permission if we do not have it
			try
			{
				var status = await Permissions.CheckStatusAsync<Permissions.Camera>();

				// We don't currently have permission, attempt to request it...
				if (status != PermissionStatus.Granted)
					status = await Permissions.RequestAsync<Permissions.Camera>();

				if (status == PermissionStatus.Granted)
				{
					this.ViewModel.SearchQuery = await NavigateTo_ScanBarcode();
					this.ViewModel.Refresh.Execute(this);
				}
				else
				{
					Log.Warning("User trying to scan barcode without camera permission");
				}
			}
			catch (TaskCanceledException ex)
			{
				Log.Warning(ex, $"Canceled barcode scan");
			}
			catch (Exception ex)
			{
				Log.Error(ex, $"Unable to scan barcode");
			}
		}

		internal static async Task NavigateTo_DeviceDetail(string serialNumber, string model, DateTime lastReportedIn, string location, string side, INavigation navigation, DeviceDetailPage.Factory pageFactory)
		{
			await navigation.PushAsync(pageFactory(serialNumber, model, lastReportedIn, location, side));
		}

		internal static Task NavigateTo_DeviceDetail(string serialNumber, string model, DateTime lastReportedIn, string location, string side)
		{
			// Resolves navigation and the page factory from DependencyService on each call.
			return NavigateTo_DeviceDetail(serialNumber, model, lastReportedIn, location, side, DependencyService.Resolve<INavigation>(), DependencyService.Resolve<DeviceDetailPage.Factory>());
		}

		internal static async Task<string> NavigateTo_ScanBarcode(INavigation navigation, ScanBarcodePage.Factory pageFactory)
		{
			// The scanner checks input against the device serial rule. It is shown modally, and
			// its Task finishes with the scanned string.
			var page = pageFactory(ViewModels.Devices.SerialNumberValidation.DeviceSerial);
			await navigation.PushModalAsync(page);
			return await page.Task;
		}

		internal static Task<string> NavigateTo_ScanBarcode()
		{
			return NavigateTo_ScanBarcode(DependencyService.Resolve<INavigation>(), DependencyService.Resolve<ScanBarcodePage.Factory>());
		}

		internal static void ShowToast_Error(Exception ex, IToast.Factory toastFactory, ILocalizationService localizationService)
		{
			// Queues the toast on the main thread and returns at once, so any thread can call
			// this.
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				toastFactory(localizationService.GetString("Toast_Error"), IToast.Duration.Long).Show();
			});
		}

		internal static void ShowToast_Error(Exception ex)
		{
			ShowToast_Error(ex, DependencyService.Resolve<IToast.Factory>(), DependencyService.Resolve<ILocalizationService>());
		}

		internal static void ShowToast_NoIntenet()
		{
			ShowToast_NoInternet(DependencyService.Resolve<IToast.Factory>(), DependencyService.Resolve<ILocalizationService>());
		}

		internal static void ShowToast_NoInternet(IToast.Factory toastFactory, ILocalizationService localizationService)
		{
			Xamarin.Forms.Device.BeginInvokeOnMainThread(() =>
			{
				// Uses the short duration, where error toasts use the long one.
				toastFactory(localizationService.GetString("Activation_Error_NoInternet"), IToast.Duration.Short).Show(); ;
			});
		}
	}
}
