/*
 * Creates a transport logger for the given id.
 */
namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public interface ITransportLoggerFactory
    {
        ITransportLogger CreateLogger(string id);
    }
}
