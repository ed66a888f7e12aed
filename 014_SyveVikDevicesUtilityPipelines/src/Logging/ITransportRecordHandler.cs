/*
 * Asynchronously processes one transport record together with its channel records.
 */
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public interface ITransportRecordHandler
    {
        Task ProcessTrafficChannel(ITransportRecord transportRecord, IChannelRecord[] channelRecords);
    }
}
