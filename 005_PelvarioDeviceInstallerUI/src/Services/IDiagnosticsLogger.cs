namespace Pelvario.DeviceInstaller.UI.Services
{
    /// <summary>
    /// Collects the messages of one diagnostics session and sends them when it ends.
    /// </summary>
    public interface IDiagnosticsLogger
    {
        /// <summary>
        /// Autofac delegate factory; the parameter names match the DiagnosticsLogger constructor.
        /// </summary>
        delegate IDiagnosticsLogger Factory(string installerCode, string activationCode);

        void StartSession(string serialNumber);

        void Log(string message);

        void EndSession(int accountId, string workspace, bool diagnosticsPassed);
    }
}
