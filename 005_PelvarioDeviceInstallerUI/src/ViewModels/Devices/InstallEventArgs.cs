/*
 * Event arguments that carry an asset name, which is set through the property after construction.
 */
using System;


namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class InstallEventArgs : EventArgs
    {
        public string AssetName { get; set; }

        public InstallEventArgs()
        {
        }

    }
}
