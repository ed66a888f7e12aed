using System;
using Pelvario.DeviceInstaller.Core.Entities;

namespace Pelvario.DeviceInstaller.UI.Events
{
    /// <summary>
    /// Raised when an account has been removed from the phone.
    /// </summary>
    public class AccountDeletedEventArgs : EventArgs
    {
        public Account Account { get; private set; }

        public static AccountDeletedEventArgs WithAccount(Account account) => new AccountDeletedEventArgs { Account = account };
    }
}
