/*
 * Per-connection message counts and Stopwatch timestamps, with elapsed seconds and per-second
 * averages derived from them.
 */
namespace SyveVik.Devices.Utility.Pipelines.DataFlow;

public class ChannelStats : IChannelStatsFeature
{
    public string DeviceId { get; set; }
    public string ConnectionId { get; set; }

    public int TotalMessageSent { get; set; }
    public int TotalMessagesReceived { get; set; }
    public double AverageInboundThroughput => TotalMessagesReceived / CurrentDuration;
    public double AverageOutboundThroughput => TotalMessageSent / CurrentDuration;

    public long InitialTimestamp { get; set; }

    /// <summary>
    /// A FinalTimestamp of zero means still running, so the current timestamp is used; e.g.
    /// 25,000,000 ticks elapsed at a Frequency of 10,000,000 give 2.5 s, and 50 received messages
    /// then average 20 per second.
    /// </summary>
    public double CurrentDuration =>
        ((FinalTimestamp == 0 ? System.Diagnostics.Stopwatch.GetTimestamp() : FinalTimestamp) - InitialTimestamp) /
        (double)System.Diagnostics.Stopwatch.Frequency;

    public long FinalTimestamp { get; set; }
}
