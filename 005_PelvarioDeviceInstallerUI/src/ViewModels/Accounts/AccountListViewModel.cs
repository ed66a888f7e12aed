/*
 * Shows the stored accounts as a searchable, sorted list and lets the user refresh or delete them.
 * A ResourceWrapper holds the repository result and raises property changes for Accounts and
 * IsBusy. Accounts is rebuilt on every read by filtering with IsMatchToSearchQuery and ordering
 * with this class's own Compare. The selected account is looked up from the preferences'
 * SelectedAccountId at construction and after each refresh. A delete clears that preference when
 * it points at the removed account.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Commands;
using Pelvario.DeviceInstaller.UI.Events;
using Serilog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Accounts
{
    public class AccountListViewModel : BaseViewModel, IComparer<Core.Entities.Account>
    {
        private Core.Entities.Account _selectedAccount;
        public Core.Entities.Account SelectedAccount
        {
            get => _selectedAccount;
            set => SetProperty(ref _selectedAccount, value);
        }

        /// <summary>
        /// Wraps the repository's account result. Its ResourceState drives IsBusy and its Data
        /// feeds Accounts, and SetResource swaps in a new source on refresh or delete.
        /// </summary>
        private readonly ResourceWrapper<IEnumerable<Core.Entities.Account>> _accounts;

        public event EventHandler<AccountDeletedEventArgs> AccountDeleted;

        /// <summary>
        /// True only while the wrapped resource is in the Loading state; the stateChanged callback
        /// set in the constructor raises its change.
        /// </summary>
        public bool IsBusy => _accounts.ResourceState == ResourceState.Loading;

        /// <summary>
        /// Deferred LINQ over the current data, so each read re-applies the search filter and the
        /// sort; the result is null while the wrapper has no data.
        /// </summary>
        public IEnumerable<Core.Entities.Account> Accounts => _accounts
            .Data?
            .Where(IsMatchToSearchQuery)?
            .OrderBy(x => x, this);

        public ICommand Refresh { get; }

        private string _searchQuery;
        private readonly IAccountsRepository _accountsRepo;
        private readonly IAuthService _authService;
        private readonly IPreferences _preferences;

        public string SearchQuery
        {
            get => _searchQuery;
            set
            {
                // Accounts is computed from the query, so bindings are told to re-read it, but
                // only when SetProperty reports that the value changed.
                if (SetProperty(ref _searchQuery, value))
                {
                    OnPropertyChanged(nameof(Accounts));
                }
            }
        }

        public IAsyncCommand<Core.Entities.Account> Delete { get; }

        public AccountListViewModel(
            IAccountsRepository accountsRepo,
            IAuthService authService,
            IPreferences preferences,
            ICommandFactory commandFactory)
        {
            _accountsRepo = accountsRepo;
            _authService = authService;
            _preferences = preferences;

            // The dataChanged and stateChanged callbacks map the wrapper's notifications onto the
            // view-facing property names.
            _accounts = new ResourceWrapper<IEnumerable<Core.Entities.Account>>(
                _accountsRepo.GetAccounts(),
                dataChanged: () => OnPropertyChanged(nameof(Accounts)),
                stateChanged: () => OnPropertyChanged(nameof(IsBusy))
            );

            Refresh = commandFactory.Create(OnRefresh);
            Delete = commandFactory.Create<Core.Entities.Account>(OnDelete);

            // Runs after the wrapper is built so Accounts has a source; SearchQuery is still null
            // here, so every account is considered.
            SetSelectedAccount();
        }

        public override void OnAppearing()
        {
            base.OnAppearing();
            // Connectivity alerts are enabled only while this view is showing; OnDisappearing
            // turns them off again.
            ShouldShowNetworkConnectivityAlerts = true;
        }

        public override void OnDisappearing()
        {
            base.OnDisappearing();
            ShouldShowNetworkConnectivityAlerts = false;
        }

        private void OnRefresh()
        {
            try
            {
                // Replaces the resource with a fresh repository result, then re-resolves the
                // selection against it; failures are only logged.
                _accounts.SetResource(_accountsRepo.GetAccounts());
                SetSelectedAccount();
            }
            catch (Exception e)
            {
                Log.Error(e, $"Unable to refresh account list");
            }
        }

        private async Task OnDelete(Core.Entities.Account account)
        {
            try
            {
                // When the stored selection is the account being removed, it is reset to 0 before
                // anything else, so the preference no longer names that id.
                bool isSelectedAccount = _preferences.SelectedAccountId == account.Id;
                if (isSelectedAccount)
                {
                    _preferences.SelectedAccountId = 0;
                }

                // Order is the repository delete (its result becomes the new list), then the auth
                // removal, then clearing the EULA flag for that id. An exception at any step is
                // logged, and the steps already done stay done.
                _accounts.SetResource(_accountsRepo.DeleteAccount(account.Id));
                await _authService.RemoveAccount(account.Id);
                _preferences.SetHasAcceptedAccountEULA(account.Id, false);

                AccountDeleted?.Invoke(this, AccountDeletedEventArgs.WithAccount(account));
                // Tells bindings to re-read SelectedAccount after the list and preference changed;
                // the field itself is not reassigned here.
                OnPropertyChanged(nameof(SelectedAccount));
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to delete account");
            }
        }

        private void SetSelectedAccount()
        {
            // Searches the filtered Accounts, so an account hidden by the current SearchQuery
            // gives null, as does a stored id with no match.
            SelectedAccount = Accounts.FirstOrDefault(x => x.Id == _preferences.SelectedAccountId);
        }

        /// <summary>
        /// Expired accounts sort before unexpired ones. Within each group, Name is ordered by the
        /// default string comparer, which puts null names first. For example, an expired "Zeta"
        /// comes before an active "Alpha".
        /// </summary>
        public int Compare(Core.Entities.Account x, Core.Entities.Account y)
        {
            if (x.IsExpired && !y.IsExpired)
            {
                return -1;
            }

            if (!x.IsExpired && y.IsExpired)
            {
                return 1;
            }

            return Comparer<string>.Default.Compare(x.Name, y.Name);
        }

        private bool IsMatchToSearchQuery(Core.Entities.Account account)
        {
            // An empty or whitespace-only query keeps every account.
            if (string.IsNullOrWhiteSpace(SearchQuery))
            {
                return true;
            }

            var normalizedSearchQuery = SearchQuery.ToLowerInvariant();

            // Id is matched as a substring of its decimal text, and Name is matched
            // case-insensitively by lowercasing both sides. For example, the query "12" matches Id
            // 4120 and the name "Unit12". A null Name never matches.
            return
                account.Id.ToString().Contains(normalizedSearchQuery) ||
                account.Name?.ToLowerInvariant()?.Contains(normalizedSearchQuery) == true;
        }

        /// <summary>
        /// Parameterless factory delegate that returns a new instance.
        /// </summary>
        public delegate AccountListViewModel Factory();
    }
}
