using System;

namespace Pelvario.DeviceInstaller.UI.Services
{
    /// <summary>
    /// A message at the bottom of the page with an optional action button.
    /// </summary>
    public interface ISnackbar : IDismissableNotification
    {
        enum Duration
        {
            Short,
            Long,
            Indefinite
        }

        delegate ISnackbar Factory(string message, Duration duration, string actionString = null, Action action = null, object arguments = null);

        IDismissableNotification Show();
    }
}
