namespace Pelvario.DeviceInstaller.UI.Services
{
    /// <summary>
    /// A short message shown over the current page that goes away by itself.
    /// </summary>
    public interface IToast : IDismissableNotification
    {
        enum Duration
        {
            Short,
            Long
        }

        delegate IToast Factory(string message, Duration duration);

        IDismissableNotification Show();
    }
}
