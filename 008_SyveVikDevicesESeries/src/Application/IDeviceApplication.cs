/*
 * Declares one asynchronous entry point that runs an application over a buffered transport.
 */
using System.Threading.Tasks;
using SyveVik.Devices.ESeries.Connections;

namespace SyveVik.Devices.ESeries.Application
{
    public interface IDeviceApplication
    {
        Task RunAsync(ESeriesBufferedTransport middleware);
    }
}
