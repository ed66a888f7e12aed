namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    /// <summary>
    /// Represents possible result values of a GNSS Fix test
    /// </summary>
    public enum GNSSTestStatus
    {
        Success,

        /// <summary>
        /// Kept separate from Failure so a fix that did not arrive in time can be reported on its
        /// own.
        /// </summary>
        Timeout,

        Failure

    }
}
