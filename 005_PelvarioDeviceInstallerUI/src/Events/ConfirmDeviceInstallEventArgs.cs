using System;

namespace Pelvario.DeviceInstaller.UI.Events
{
    /// <summary>
    /// Raised when the installer has answered the BogieIQ/WagonIQ install confirmation.
    /// </summary>
    public class ConfirmDeviceInstallEventArgs : EventArgs
    {
    }
}
