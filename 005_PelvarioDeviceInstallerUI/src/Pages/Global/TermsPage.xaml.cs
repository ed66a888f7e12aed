/*
 * Shows the terms (EULA) page and records whether the user accepts or declines them. The
 * constructor stores the services, wraps the accept, decline and legal-link handlers as commands,
 * and fills the last-updated text before the XAML loads. Accepting stores the acceptance either
 * for the selected account or through the legal service, then restarts app navigation. Declining
 * first asks for confirmation in a popup; if confirmed, it removes the selected account locally
 * and from auth, clears the selection and restarts navigation.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.Pages.Global
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    // ReSharper disable once RedundantExtendsListEntry
    public partial class TermsPage : ContentPage
    {
        /// <summary>
        /// The flag picks how OnAccept records acceptance: per selected account when true, through
        /// the legal service when false.
        /// </summary>
        public delegate TermsPage Factory(bool viewActivationEULA = false);

        private readonly IAuthService _authService = default!;
        private readonly IPreferences _preferences = default!;
        private readonly IAccountsRepository _accountsRepo = default!;
        private readonly ILegalService _legalService = default!;

        public ICommand Accept { get; }
        public ICommand Decline { get; }
        public ICommand LegalCommand { get; set; }

        public bool ViewActivationEULA{ get; private set; }

        public String LastUpdatedText { get; set; }

        public TermsPage(ILegalService legalService, ICommandFactory commandFactory, IAuthService authService, IPreferences preferences,
                         IAccountsRepository accountsRepo, ILocalizationService localizationService, Boolean viewActivationEULA = false)
        {
            _legalService = legalService;
            _authService = authService;
            _preferences = preferences;
            _accountsRepo = accountsRepo;
            ViewActivationEULA = viewActivationEULA;

            Accept = commandFactory.Create(OnAccept);
            Decline = commandFactory.Create(OnDecline);
            LegalCommand = commandFactory.Create(LegalTapped);

            // Set before InitializeComponent so the first binding pass already sees the formatted
            // date, which ToShortDateString renders in the current culture.
            LastUpdatedText = localizationService.FormatString("Terms_LastUpdated", legalService.EULALastUpdated.ToShortDateString());

            InitializeComponent();
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true swallows the back press, so the page can only be left through Accept
            // or Decline.
            return true;
        }

        private async Task OnAccept(CancellationToken cancellationToken)
        {
            try
            {
                // IsBusy is cleared only in the catch below, so the page stays busy after a
                // successful accept but can be retried after a failure.
                IsBusy = true;

                if (ViewActivationEULA)
                {
                    _preferences.SetHasAcceptedAccountEULA(_preferences.SelectedAccountId, true);
                }
                else
                {
                    _legalService.UserAcceptedTerms();
                    Log.Information("Accepted terms at {Date}", DateTime.UtcNow);
                }

                // Runs only after the acceptance has been stored, in either mode.
                await App.InitializeNavigation();
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to accept terms");
                IsBusy = false;
            }
        }

        private async Task OnDecline(CancellationToken cancellationToken)
        {
            var popupResponse = await ShowPopup_Decline();
            // False means the user cancelled the popup: nothing is changed and IsBusy is never
            // set.
            if (popupResponse == false)
                return;

            IsBusy = true;

            try
            {
                // The id is copied first because SelectedAccountId is reset to 0 below, and the
                // EULA flag still needs the original id.
                int selectedAccountId = _preferences.SelectedAccountId;

                // Delete account
                _accountsRepo.DeleteAccount(selectedAccountId);
                await _authService.RemoveAccount(selectedAccountId);
                _preferences.SelectedAccountId = 0;
                _preferences.SetHasAcceptedAccountEULA(selectedAccountId, false);

                await App.InitializeNavigation();
            }
            catch (Exception e)
            {
                Log.Error(e, "Error removing account");
            }

            // Unlike OnAccept, busy is cleared on both success and failure.
            IsBusy = false;
        }

        // Commands
        private void LegalTapped() => App.NavigateTo_Legal();

        // Popups
        private Task<Boolean> ShowPopup_Decline() => ShowPopup_Decline(DependencyService.Resolve<IPopupNavigation>(), DependencyService.Resolve<ILocalizationService>(), 
                                                                       DependencyService.Resolve<ConfirmPopupPage.Factory>());
        /// <summary>
        /// The popup's Task completes with the user's choice once it is dismissed, so awaiting it
        /// after PushAsync yields true for confirm and false for cancel.
        /// </summary>
        private async Task<Boolean> ShowPopup_Decline(IPopupNavigation popupNavigation, ILocalizationService localizationService, ConfirmPopupPage.Factory popupFactory)
        {
            var popup = popupFactory();
            popup.Heading = localizationService.GetString("Terms_DeclinePopup_Heading");
            popup.Body = localizationService.FormatString("Terms_DeclinePopup_Body",localizationService.GetString("About_Value_Email"));
            popup.CancelButton = localizationService.GetString("Terms_DeclinePopup_Cancel");
            popup.ConfirmButton = localizationService.GetString("Terms_DeclinePopup_Confirm");
            await popupNavigation.PushAsync(popup);
            return await popup.Task;
        }
    }
}
