/*
 * Holds the channel logging switch, off by default, and batch byte size.
 */
namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public class ChannelLoggerFactoryOptions
    {
        public bool Enabled { get; set; } = false;
        public long BatchLimit { get; set; } = 8192;
    }
}
