/*
 * Gives the diagnostic result base a preset title for the cellular modem test.
 */
namespace Pelvario.DeviceInstaller.Core.NFC.Diagnostics
{
    public class CellularDiagnosticResult : DiagnosticResult
    {
        public CellularDiagnosticResult()
        {
            Title = "Cellular Modem Test";
        }
    }
}
