namespace Pelvario.DeviceInstaller.UI.Services
{
    /// <summary>
    /// The phone's settings screen, opened when the user must turn something on there.
    /// </summary>
    public interface IDeviceSetttingsService
    {
        void OpenSettings();
    }
}
