/*
 * Contract for reading and changing accounts by integer id; each member returns its result wrapped
 * in IResource rather than as a bare entity, and every member except GetAccounts takes a
 * cancellation token that defaults to none.
 */
using System.Collections.Generic;
using System.Threading;
using Pelvario.DeviceInstaller.Core.Entities;
using Pelvario.DeviceInstaller.Services.Data.Resources;

namespace Pelvario.DeviceInstaller.Services.Data.Repositories
{
    public interface IAccountsRepository
    {
        IResource<IEnumerable<Account>> GetAccounts();
        IResource<Account> GetAccount(int accountId, bool forceFetch = false, CancellationToken cancellationToken = default(CancellationToken));
        IResource<Account> AddAccount(int accountId, CancellationToken cancellationToken = default(CancellationToken));
        IResource<Account> AddAccountPlaceholder(int accountId, string activationCode, CancellationToken cancellationToken = default(CancellationToken));
        /// <summary>
        /// Unlike the other single-account members, this one returns the account collection, with
        /// the same type as GetAccounts.
        /// </summary>
        IResource<IEnumerable<Account>> DeleteAccount(int accountId, CancellationToken cancellationToken = default(CancellationToken));
        IResource<Account> SetAccountExpired(int accountId, bool isExpired, CancellationToken cancellationToken = default(CancellationToken));
    }
}
