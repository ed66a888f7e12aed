/*
 * Read-only statistics for one device connection's channel: message counts each way, start and end
 * timestamps, duration and average inbound and outbound throughput.
 */
namespace SyveVik.Devices.Utility.Pipelines.DataFlow
{
    public interface IChannelStatsFeature
    {
        string DeviceId { get; }
        string ConnectionId    { get; }
        int    TotalMessageSent     { get; }
        int    TotalMessagesReceived   { get; }
        //Timestamp stats
        long   InitialTimestamp    { get; }
        long   FinalTimestamp    { get; }

        double CurrentDuration { get; }

        double AverageInboundThroughput { get; }
        double AverageOutboundThroughput { get; }
    }
}
