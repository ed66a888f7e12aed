using System;

namespace Pelvario.DeviceInstaller.UI.Events
{
    /// <summary>
    /// Raised when an account has been activated (signed in).
    /// </summary>
    public class ActivationEventArgs : EventArgs
    {
        public int AccountId { get; private set; }

        public static ActivationEventArgs WithAccountId(int accountId) => new ActivationEventArgs { AccountId = accountId };
    }
}
