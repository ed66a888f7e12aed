namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// The results of a diagnostics run, handed to the diagnostics page.
    /// </summary>
    public class DiagnosticsResultsViewModel : BaseViewModel
    {
        public delegate DiagnosticsResultsViewModel Factory();
    }
}
