using System;

namespace Pelvario.DeviceInstaller.UI.Services.Implementations
{
    /// <summary>
    /// A toast or snackbar. The platform draws what is shown: it listens to <see cref="Shown"/> and
    /// <see cref="Dismissed"/>, and calls <see cref="Snackbar.TapAction"/> when the button is tapped.
    /// </summary>
    public abstract class Notification : IDismissableNotification
    {
        public static event EventHandler Shown;
        public static event EventHandler Dismissed;

        protected Notification(string message)
        {
            Message = message;
        }

        public string Message { get; }

        public bool IsShown { get; private set; }

        public IDismissableNotification Show()
        {
            IsShown = true;
            Shown?.Invoke(this, EventArgs.Empty);
            return this;
        }

        public void Dismiss()
        {
            if (IsShown)
            {
                IsShown = false;
                Dismissed?.Invoke(this, EventArgs.Empty);
            }
        }
    }

    public class Toast : Notification, IToast
    {
        public Toast(string message, IToast.Duration duration) : base(message)
        {
            Duration = duration;
        }

        public IToast.Duration Duration { get; }
    }

    public class Snackbar : Notification, ISnackbar
    {
        private readonly Action _action;

        public Snackbar(string message, ISnackbar.Duration duration, string actionString = null, Action action = null, object arguments = null)
            : base(message)
        {
            Duration = duration;
            ActionString = actionString;
            _action = action;
        }

        public ISnackbar.Duration Duration { get; }

        public string ActionString { get; }

        /// <summary>
        /// The action button: runs the action, if any, and dismisses the snackbar.
        /// </summary>
        public void TapAction()
        {
            _action?.Invoke();
            Dismiss();
        }
    }
}
