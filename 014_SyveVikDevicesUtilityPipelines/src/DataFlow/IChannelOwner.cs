using System;
using System.Threading.Tasks;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.Utility.Pipelines.Channels;

namespace SyveVik.Devices.Utility.Pipelines.DataFlow
{
    /// <summary>
    /// A disposable two-way channel with an identifier and heartbeat hooks. Completed signals when
    /// it has finished.
    /// </summary>
    public interface IChannelOwner<T> : IDuplexChannel<T>, IDisposable, IConnectionHeartbeatFeature
    {
        int Id { get; }  

        /// <summary>
        /// When a forked transport has its rentable task completed.         
        /// </summary>
        Task Completed {  get; }
    }
}
