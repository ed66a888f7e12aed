/*
 * Drives device activation from an activation code and a company code. The Activate command is
 * enabled only when both codes are non-empty and no attempt is running, and editing either code
 * re-checks the command and clears the error. On execution it checks internet access, builds login
 * credentials from the normalized codes and logs in through the auth service. It then records the
 * account locally, falls back to a placeholder record if that fails, and raises Activated.
 * Failures become localized error messages.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Auth.Models;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Events;
using Serilog;
using System;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Accounts
{
    public class ActivationViewModel : BaseViewModel
    {
        public delegate ActivationViewModel Factory();

        public string NetworkSettingsTitle { get { return _localizationService.GetString("Activation_Network_Unvailable"); } }
        public string NetworkSettingsPrompt { get { return _localizationService.GetString("Activation_Network_Prompt"); } }
        public string NetworkSettingsCancel { get { return _localizationService.GetString("Activation_Network_Cancel"); } }

        /// <summary>
        /// Returns a Task so that NetworkUnavailable handlers can be awaited before activation
        /// returns.
        /// </summary>
        public delegate Task MyDelegate();

        private string _activationCode;
        public string ActivationCode
        {
            get => _activationCode;
            set
            {
                if (SetProperty(ref _activationCode, value))
                {
                    Activate.UpdateCanExecute();
                    ErrorMessage = null;
                }
            }
        }

        private string _companyCode;
        public string CompanyCode
        {
            get => _companyCode;
            set
            {
                if (SetProperty(ref _companyCode, value))
                {
                    // The null-conditional is needed because the constructor assigns CompanyCode
                    // before Activate exists.
                    Activate?.UpdateCanExecute();
                    ErrorMessage = null;
                }
            }
        }

        private bool _isBusy;
        public bool IsBusy
        {
            get => _isBusy;
            private set
            {
                if (SetProperty(ref _isBusy, value))
                    Activate?.UpdateCanExecute();
            }
        }

        public ICommand Activate { get; }

        private string _errorMessage;
        public string ErrorMessage
        {
            get => _errorMessage;
            set { SetProperty(ref _errorMessage, value); }
        }

        private readonly IAuthService _authService;
        private readonly IPreferences _preferences;
        private readonly IAccountsRepository _accountsRepo;
        private readonly ILocalizationService _localizationService;

        public event System.EventHandler<ActivationEventArgs> Activated;

        public ActivationViewModel(IAuthService authService, IPreferences preferences, IAccountsRepository accountsRepo, ILocalizationService localizationService, ICommandFactory commandFactory)
        {
            _authService = authService;
            _preferences = preferences;
            _accountsRepo = accountsRepo;
            _localizationService = localizationService;

            // The company code from the last successful activation is pre-filled, so usually only
            // the activation code has to be typed.
            CompanyCode = _preferences.CompanyCode;

            // The predicate reads ActivationCode, CompanyCode and IsBusy, which is why each of
            // their setters calls UpdateCanExecute.
            Activate = commandFactory.Create(OnActivate, () => { return !string.IsNullOrEmpty(ActivationCode) && !string.IsNullOrEmpty(CompanyCode) && !IsBusy; });
        }

        public event MyDelegate NetworkUnavailable;

        private async Task OnActivate(CancellationToken cancellationToken)
        {
            try
            {
                // With no internet, busy is never set, so the early return leaves the command
                // usable for a retry.
                if (Connectivity.NetworkAccess != NetworkAccess.Internet)
                {
                    ErrorMessage = _localizationService.GetString("Activation_Error_NoInternet");
                    await NetworkUnavailable?.Invoke();
                    return;
                }

                IsBusy = true;
                ErrorMessage = null;

                // The normalized codes come back through out parameters so that the same values
                // are used for the placeholder record and the saved company code.
                var username = GenerateUsername(out var activationCode, out var companyCode);
                var password = GeneratePassword();

                // A false result skips the block and falls through to clearing busy, with no error
                // message set.
                if (await _authService.LogIn(username, password, cancellationToken))
                {
                    var accountId = _authService.Account.AccountId;
                    // The auth account id is stored before the repository call, so it is kept even
                    // when only a placeholder record can be created.
                    _preferences.SelectedAccountId = accountId;

                    Core.Entities.Account account;
                    try
                    {
                        account = await _accountsRepo.AddAccount(accountId, cancellationToken).AsTask();
                    }
                    catch (Exception ex)
                    {
                        Log.Error(ex, "Unable to add account... adding temporary placeholder");
                        // The placeholder is keyed by the same auth account id and also carries
                        // the normalized activation code.
                        account = await _accountsRepo.AddAccountPlaceholder(accountId, activationCode, cancellationToken).AsTask();
                    }

                    // Listeners receive the local entity's Id, not the auth account id.
                    OnActivated(account.Id);

                    _preferences.CompanyCode = companyCode;
                    // The success path returns before IsBusy is reset, so busy stays true and
                    // Activate stays disabled afterwards.
                    return;
                }
            }
            catch (B2CException ex)
            {
                Log.Error(ex, "Unable to activate account with B2C Exception ({Error}, {ErrorCode}, {Message}, {CorrelationId}, {Timestamp})", ex.Error, ex.ErrorCode, ex.Message, ex.CorrelationId, ex.Timestamp);
                // Only an error code exactly equal to this literal gets the expired message. Every
                // other B2C error, like any other exception, gets the invalid message.
                if (ex.ErrorCode == "AADB2C")
                    ErrorMessage = _localizationService.GetString("Activation_Error_Expired");
                else
                    ErrorMessage = _localizationService.GetString("Activation_Error_Invalid");
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Unable to activate account");
                ErrorMessage = _localizationService.GetString("Activation_Error_Invalid");
            }

            // This is reached after any caught exception or a false login result.
            IsBusy = false;
        }

        private void OnActivated(int accountId)
        {
            Activated?.Invoke(this, ActivationEventArgs.WithAccountId(accountId));
        }

        internal string GenerateUsername(out string activationCode, out string companyCode)
        {
            activationCode = Normalize(ActivationCode);
            companyCode = Normalize(CompanyCode);
            return activationCode + "@" + companyCode + ".industries";
        }

        internal string GeneratePassword()
        {
            var raw = Normalize(ActivationCode);
            // The password is the Base64 of the normalized code's UTF-8 bytes, so "AB12" gives
            // "QUIxMg==". A null code gives an empty string.
            return Convert.ToBase64String(raw == null ? new byte[0] : Encoding.UTF8.GetBytes(raw));
        }

        internal string Normalize(string value)
        {
            // Null input stays null, so callers must handle a null result.
            return value?.Trim()?.ToUpperInvariant();
        }
    }
}
