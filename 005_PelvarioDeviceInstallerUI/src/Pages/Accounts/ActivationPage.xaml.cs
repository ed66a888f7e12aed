/*
 * Runs the account activation screen: it builds its view model from the injected factory, binds
 * it, and reacts to the view model's events. A successful activation navigates to the activation
 * EULA terms page. A network-unavailable event shows a short no-internet toast, then offers to
 * open device settings and clears the error message if the user accepts. The internal static toast
 * helpers let other classes in the assembly show the same toast.
 */
using System;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.UI.Events;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.ViewModels;
using Pelvario.DeviceInstaller.UI.ViewModels.Accounts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Accounts
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ActivationPage : ContentPage
    {
        private readonly IPreferences _preferences;

        public ActivationPage(
            IPreferences preferences,
            ActivationViewModel.Factory viewModelFactory)
        {
            _preferences = preferences;

            InitializeComponent();
            Logo.Source = "icon_lg";
            // One instance serves as both binding context and ViewModel property, so XAML bindings
            // and the event handlers work on the same object.
            BindingContext = ViewModel = viewModelFactory();
            ViewModel.Activated += ViewModel_Activated;
            ViewModel.NetworkUnavailable += ViewModel_NetworkUnavailable;
        }

        public ActivationViewModel ViewModel { get; }

        private async Task ViewModel_NetworkUnavailable()
        {
            ActivationPage.ShowToast_NoInternet();

            // DisplayAlert returns true only for the NetworkSettingsPrompt button; on cancel the
            // error message stays shown.
            if (await DisplayAlert(ViewModel.NetworkSettingsTitle, ViewModel.ErrorMessage, ViewModel.NetworkSettingsPrompt, ViewModel.NetworkSettingsCancel))
            {
                DependencyService.Get<UI.Services.IDeviceSetttingsService>().OpenSettings();
                ViewModel.ErrorMessage = string.Empty;
            }
        }

        private void ViewModel_Activated(object sender, ActivationEventArgs e)
        {
            App.NavigateTo_Terms_ActivationEULA();
        }

        private void Help_Tapped(object sender, EventArgs e)
        {
            // Navigation starts without being awaited, so the tap handler returns at once.
            App.NavigateTo_About().ConfigureAwait(false);
        }

        internal static void ShowToast_NoInternet()
        {
            // Resolves both services from DependencyService for callers that have no injected
            // instances.
            ShowToast_NoInternet(
                DependencyService.Resolve<UI.Services.IToast.Factory>(),
                DependencyService.Resolve<ILocalizationService>());
        }

        internal static void ShowToast_NoInternet(
            UI.Services.IToast.Factory toastFactory,
            ILocalizationService localizationService)
        {
            // Creating and showing the toast is posted to the main thread, so callers on any
            // thread can use it.
            Device.BeginInvokeOnMainThread(()=> toastFactory(localizationService.GetString("Activation_Error_NoInternet"), UI.Services.IToast.Duration.Short).Show());
        }

        public delegate ActivationPage Factory();
    }
}
