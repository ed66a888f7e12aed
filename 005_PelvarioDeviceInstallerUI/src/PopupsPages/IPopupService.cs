namespace Pelvario.DeviceInstaller.UI.PopupsPages
{
    /// <summary>
    /// Shows alerts for App (App.SetPopupService); the platform supplies it.
    /// </summary>
    public interface IPopupService
    {
        void DisplayAlert(string title, string message);
    }
}
