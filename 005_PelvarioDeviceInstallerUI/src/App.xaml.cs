/*
 * Sets up the app's root page from the Autofac container passed in, and exposes navigation
 * helpers. The static helpers reach the container through Application.Current, so they only work
 * while that is this App. InitializeNavigation picks the root in this order: terms, activation,
 * account EULA, the selected account's shell, then the account list. The instance methods push or
 * pop pages on MainPage. The reset popup needs SetPopupService called first. Dispose releases the
 * container and the provider that wraps it.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Messages;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.UI.Pages.Accounts;
using Pelvario.DeviceInstaller.UI.Pages.Global;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.PopupsPages;
using Pelvario.DeviceInstaller.UI.ViewModels.Pages;
using Autofac;
using Autofac.Extensions.DependencyInjection;
using Microsoft.Extensions.DependencyInjection;
using Xamarin.Forms;
using XFPopup = Rg.Plugins.Popup.Popup;
using XFNavPopup = Rg.Plugins.Popup.Pages.PopupPage;
using Pelvario.DeviceInstaller.Core.Constants;
using Pelvario.DeviceInstaller.Core.Enumerators;

namespace Pelvario.DeviceInstaller.UI
{
    public partial class App : Application, IDisposable
    {
        #region fields
        /// <summary>
        /// Set by the first Dispose, so later calls return at once.
        /// </summary>
        private bool _disposed;
        /// <summary>
        /// Null until SetPopupService runs; PushResetDevicePopup throws while it is null.
        /// </summary>
        private IPopupService _popupService;
        private IContainer _container;
        private IServiceProvider _serviceProvider;
        #endregion

        #region constructor

        public App(IContainer container)
        {
            InitializeComponent();

            _container = container;
            // Adapts the same container to IServiceProvider; Dispose releases both.
            _serviceProvider = new AutofacServiceProvider(container);

            // First page shown, built from its page and view-model type arguments, with only the
            // resolved IMessages passed in.
            MainPage = new GenericPage<TagScanningPage, TagScanningPageViewModel>(_container.Resolve<IMessages>());
        }
        #endregion

        #region methods

        public async Task PopToRoot()
        {
            await MainPage.Navigation.PopToRootAsync();
        }
        public async Task PopTopPage()
        {
            // Modal pages sit above the navigation stack, so those are closed first; with the
            // About modal open, this closes About and leaves the pushed page under it in place.
            if (Current.MainPage.Navigation.ModalStack.Count > 0)
            {
                await MainPage.Navigation.PopModalAsync();
            }
            else
            {
                await MainPage.Navigation.PopAsync();
            }
        }

        #region Navigation

        /// <summary>
        /// Casts Application.Current to App, so these helpers fail with an invalid cast if another
        /// Application is current, and with a null reference once Dispose has cleared the
        /// container.
        /// </summary>
        private static T Resolve<T>() => ((App)Current)._container.Resolve<T>();

        /// <summary>
        /// Shows the terms when they are not accepted, then activation when there is no account,
        /// the account's EULA when it is not accepted, else the selected account's shell, else the
        /// account list.
        /// </summary>
        public static async Task InitializeNavigation()
        {
            if (await Resolve<ILegalService>().ShouldShowTerms())
            {
                Current.MainPage = new NavigationPage(Resolve<TermsPage.Factory>()());
                return;
            }

            var accounts = await Resolve<IAccountsRepository>().GetAccounts().AsTask();
            if (accounts == null || !accounts.Any())
            {
                Current.MainPage = new NavigationPage(Resolve<ActivationPage.Factory>()());
                return;
            }

            var preferences = Resolve<IPreferences>();
            var selectedAccountId = preferences.SelectedAccountId;
            // An id of 0 or less means no account is selected, so both the EULA check and the
            // shell are skipped and the account list is shown.
            if (selectedAccountId > 0 && !preferences.GetHasAcceptedAccountEULA(selectedAccountId))
            {
                NavigateTo_Terms_ActivationEULA();
                return;
            }

            // When the session cannot be restored, control falls through: for example, selected id
            // 3 with its EULA accepted but Init returning false ends at the account list.
            if (selectedAccountId > 0 && await NavigateTo_Account(selectedAccountId))
                return;

            NavigateTo_AccountList();
        }

        /// <summary>
        /// Opens the account's shell once its session is restored; false when it cannot be (the
        /// account has expired).
        /// </summary>
        public static async Task<bool> NavigateTo_Account(int accountId)
        {
            if (!await Resolve<IAuthService>().Init(accountId))
                return false;

            // Stored only after Init succeeds, so an account that fails never becomes the selected
            // one.
            Resolve<IPreferences>().SelectedAccountId = accountId;
            // The shell becomes MainPage directly, not wrapped in a NavigationPage like the other
            // roots.
            Current.MainPage = Resolve<AccountShell.Factory>()(accountId);
            return true;
        }

        public static void NavigateTo_AccountList()
            => Current.MainPage = new NavigationPage(Resolve<AccountListPage.Factory>()());

        /// <summary>
        /// Wrapped in its own NavigationPage and shown modally, so PopTopPage closes it through the
        /// modal stack.
        /// </summary>
        public static Task NavigateTo_About()
            => Current.MainPage.Navigation.PushModalAsync(new NavigationPage(Resolve<AboutPage.Factory>()()));

        public static Task NavigateTo_Legal()
            => Current.MainPage.Navigation.PushAsync(Resolve<LegalPage.Factory>()());

        /// <summary>
        /// Passes true to the terms factory, unlike the first-run terms page, which is built with
        /// no argument.
        /// </summary>
        public static void NavigateTo_Terms_ActivationEULA()
            => Current.MainPage = new NavigationPage(Resolve<TermsPage.Factory>()(true));

        /// <summary>
        /// Looks up the message text by its localization key and shows it with the long duration.
        /// </summary>
        public static void ShowToast_AccountExpired()
            => Resolve<IToast.Factory>()(Resolve<ILocalizationService>().GetString("Toast_AccountExpired"), IToast.Duration.Long).Show();

        #endregion

        #region Pushing pages
        public async Task PushCommissionNewDevice() => await MainPage.Navigation.PushAsync(new GenericPage<CommissionNewDevicePage, CommissionNewDevicePageViewModel>(_container.Resolve<IMessages>()));
        public async Task PushDeviceConfiguration() => await MainPage.Navigation.PushAsync(new GenericPage<DeviceConfigurationPage, DeviceConfigurationPageViewModel>(_container.Resolve<IMessages>()));
        #endregion

        #region Popups

        public void PushResetDevicePopup()
        {
            if (_popupService == null)
            {
                throw new Exception("Set Popup Service before using this method");
            }

            _popupService.DisplayAlert("DEVICE RESET", "FROM App.xaml.cs");
        }

        #endregion
        #region IPopupService
        public void SetPopupService(IPopupService service)
        {
            _popupService = service;
        }
        #endregion

        #endregion

        #region IDisposable
        protected virtual void Dispose(bool disposing)
        {
            if (_disposed) return;

            if (disposing)
            {
                if (_container != null)
                {
                    _container.Dispose();
                }

                if (_serviceProvider != null)
                {
                    ((IDisposable)_serviceProvider).Dispose();
                }
            }

            // Cleared even when disposing is false, so no later call can reach the released
            // container.
            _container = null;
            _serviceProvider = null;

            _disposed = true;
        }

        public void Dispose()
        {
            Dispose(true);
        }
        #endregion
    }
}
