namespace Pelvario.DeviceInstaller.Services.Data
{
    /// <summary>
    /// Status of a data load: running, finished, or failed.
    /// </summary>
    public enum ResourceState
    {
        Loading,
        Success,
        Error
    }
}
