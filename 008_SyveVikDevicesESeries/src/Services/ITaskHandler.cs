/*
 * Named handler contract: checks for and performs its tasks asynchronously over a buffered
 * transport with a cancellation token, and exposes an iteration delay value.
 */
using SyveVik.Devices.ESeries.Connections;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.ESeries.Services
{
    public interface ITaskHandler
    {
        string HandlerName { get; }
        int IterationDelay { get; }

        Task CheckForAndPerformTasksAsync(ESeriesBufferedTransport transport, CancellationToken token);
    }
}
