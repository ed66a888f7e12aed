using System;

namespace Pelvario.DeviceInstaller.UI.Events
{
    /// <summary>
    /// Raised when a device's asset name has been saved.
    /// </summary>
    public class AssetNameUpdatedEventArgs : EventArgs
    {
        public string AssetName { get; private set; }

        public static AssetNameUpdatedEventArgs WithAssetName(string assetName) => new AssetNameUpdatedEventArgs { AssetName = assetName };
    }
}
