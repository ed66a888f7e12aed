namespace Pelvario.DeviceInstaller.Services.Other
{
    /// <summary>
    /// Platform hook that sends the user to the system NFC settings page.
    /// </summary>
    public interface ISettingsService
    {
        /// <summary>
        /// Navigates the user to the native NFC settings page
        /// </summary>
        public void NavigateToNFCSettings();
    }
}
