namespace Pelvario.DeviceInstaller.UI.Services
{
    /// <summary>
    /// A notification on screen that can be taken away.
    /// </summary>
    public interface IDismissableNotification
    {
        void Dismiss();
    }
}
