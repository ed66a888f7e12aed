/*
 * Abstract contract exposing the device operating system's version as a string.
 */
namespace Pelvario.DeviceInstaller.UI.Services
{
    public abstract class DeviceInfo
    {
        public abstract string OSVersion { get; }
    }
}
