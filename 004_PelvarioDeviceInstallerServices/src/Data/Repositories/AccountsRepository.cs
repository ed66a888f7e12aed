using System;
using System.Collections.Generic;
using System.Threading;
using AutoMapper;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Resources;

namespace Pelvario.DeviceInstaller.Services.Data.Repositories
{
    /// <summary>
    /// The accounts stored on the phone (AccountsDao), named from the accounts API when they are added.
    /// </summary>
    public class AccountsRepository : IAccountsRepository
    {
        private readonly IAccountsDao _dao;
        private readonly IAccountsApiClient _accountsApi;
        private readonly IMapper _mapper;

        public AccountsRepository(IAccountsDao dao, IAccountsApiClient accountsApi, IMapper mapper)
        {
            _dao = dao;
            _accountsApi = accountsApi;
            _mapper = mapper;
        }

        public IResource<IEnumerable<Account>> GetAccounts()
        {
            return new Resource<IEnumerable<Account>>(_dao.LoadAccounts(), ResourceState.Success);
        }

        /// <summary>
        /// The stored account; fetched and stored again when missing or when forceFetch is set.
        /// </summary>
        public IResource<Account> GetAccount(int accountId, bool forceFetch = false, CancellationToken cancellationToken = default)
        {
            return Fetch(accountId, local => local == null || forceFetch, cancellationToken);
        }

        /// <summary>
        /// Fetches the account and stores it; a new account is activated now, a stored one keeps its
        /// activation date.
        /// </summary>
        public IResource<Account> AddAccount(int accountId, CancellationToken cancellationToken = default)
        {
            return Fetch(accountId, local => true, cancellationToken);
        }

        /// <summary>
        /// Stores an account named by its activation code when it could not be fetched; an account
        /// already stored is kept as it is.
        /// </summary>
        public IResource<Account> AddAccountPlaceholder(int accountId, string activationCode, CancellationToken cancellationToken = default)
        {
            var account = _dao.LoadAccount(accountId)
                          ?? _dao.SaveAccount(new Account { Id = accountId, Name = activationCode, ActivationDate = DateTime.Now });
            return new Resource<Account>(account, ResourceState.Success);
        }

        public IResource<IEnumerable<Account>> DeleteAccount(int accountId, CancellationToken cancellationToken = default)
        {
            _dao.DeleteAccount(accountId);
            return GetAccounts();
        }

        public IResource<Account> SetAccountExpired(int accountId, bool isExpired, CancellationToken cancellationToken = default)
        {
            var account = _dao.LoadAccount(accountId);
            if (account != null)
            {
                account.IsExpired = isExpired;
                account = _dao.SaveAccount(account);
            }
            return new Resource<Account>(account, ResourceState.Success);
        }

        private IResource<Account> Fetch(int accountId, Func<Account, bool> shouldFetch, CancellationToken cancellationToken)
        {
            return new RemoteResource<Account, AdsAccountDto>(load: () => _dao.LoadAccount(accountId),
                    fetch: ct => _accountsApi.RetrieveAccount(accountId, ct),
                    save: remote =>
                    {
                        var account = _mapper.Map<AdsAccountDto, Account>(remote);
                        account.ActivationDate = DateTime.Now;
                        return _dao.SaveAccount(account);
                    },
                    shouldFetch: shouldFetch)
                .AsResource(cancellationToken);
        }
    }
}
