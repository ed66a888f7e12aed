/*
 * Creates a new TransportLogger for each id. Nothing tracks it or handles its completion.
 */
namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public class DefaultTransportLoggerFactory : ITransportLoggerFactory
    {
        public ITransportLogger CreateLogger(string id)
        {
            return new TransportLogger(id);
        }
    }
}
