namespace Pelvario.DeviceInstaller.Services.Data
{
    /// <summary>
    /// Status of a data load: running, finished, or failed; Idle when there is no load (no resource).
    /// </summary>
    public enum ResourceState
    {
        Loading,
        Success,
        Error,
        Idle
    }
}
