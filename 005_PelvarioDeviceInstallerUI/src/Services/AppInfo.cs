/*
 * Abstract contract for the app's version name and its numeric build number.
 */
namespace Pelvario.DeviceInstaller.UI.Services {
    public abstract class AppInfo {
        public abstract string VersionName { get; }

        public abstract long BuildNumber { get; }
    }
}
