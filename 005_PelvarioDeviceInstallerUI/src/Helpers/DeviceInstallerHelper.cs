using System;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Serilog;

namespace Pelvario.DeviceInstaller.UI.Helpers
{
    /// <summary>
    /// Installs a device on an asset, or replaces the device of an asset, for the BogieIQ/WagonIQ
    /// flows.
    /// </summary>
    public class DeviceInstallerHelper
    {
        public delegate DeviceInstallerHelper Factory();

        private readonly IDevicesRepository _devicesRepository;
        private readonly IAssetsApiClient _assetsApiClient;

        public DeviceInstallerHelper(IDevicesRepository devicesRepository, IAssetsApiClient assetsApiClient)
        {
            _devicesRepository = devicesRepository;
            _assetsApiClient = assetsApiClient;
        }

        /// <summary>
        /// Creates the asset with this device on it. Throws <see cref="DeviceAlreadyInstalledException"/>
        /// when the asset already exists (409) and <see cref="UnexpectedInstallException"/> on any
        /// other failure.
        /// </summary>
        public async Task<bool> InstallAsset(int accountId, string workspace, string serial, string assetName, string location, string side)
        {
            try
            {
                var device = await _devicesRepository.SetAssetName(accountId, workspace, serial, assetName, location, side).AsTask();
                return device != null;
            }
            catch (ApiException e) when (e.StatusCode == 409)
            {
                throw new DeviceAlreadyInstalledException(e.Message, e);
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to install asset");
                throw new UnexpectedInstallException(e.Message, e);
            }
        }

        /// <summary>
        /// Puts this device on the existing asset in place of its current device. Failures are
        /// logged and give false.
        /// </summary>
        public async Task<bool> ReplaceAsset(int accountId, string workspace, string serial, int assetId, string assetName, string location, string side)
        {
            try
            {
                var asset = await _assetsApiClient.ReplaceDeviceAsync(accountId, workspace, assetId, serial, side, location);
                if (asset == null)
                {
                    return false;
                }

                await _devicesRepository.SetAsset(asset, serial, default, true).AsTask();
                return true;
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to replace the device of asset {AssetName}", assetName);
                return false;
            }
        }
    }

    public class DeviceAlreadyInstalledException : Exception
    {
        public DeviceAlreadyInstalledException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }

    public class UnexpectedInstallException : Exception
    {
        public UnexpectedInstallException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
