namespace Pelvario.DeviceInstaller.UI.Helpers
{
    /// <summary>
    /// The phone's soft keyboard, handed to the sensor workflows.
    /// </summary>
    public interface IKeyboardHelper
    {
    }

    public class KeyboardHelper : IKeyboardHelper
    {
    }
}
