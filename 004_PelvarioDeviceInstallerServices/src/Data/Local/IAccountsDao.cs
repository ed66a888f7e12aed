/*
 * Local store of Account entities: load all or one by id, save returning an Account, and delete by
 * id with a bool result.
 */
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Entities;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface IAccountsDao
    {
        IEnumerable<Account> LoadAccounts();
        Account LoadAccount(int id);
        Account SaveAccount(Account account);
        bool DeleteAccount(int id);
    }
}
