namespace Pelvario.DeviceInstaller.Core.NFC.Diagnostics
{
    /// <summary>
    /// State of one diagnostic test.
    /// </summary>
    public enum TestStatus
    {
        NotStarted
    }
}
