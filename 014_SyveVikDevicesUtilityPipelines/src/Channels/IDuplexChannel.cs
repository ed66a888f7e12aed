using System.Threading.Channels;

namespace SyveVik.Devices.Utility.Pipelines.Channels
{
    /// <summary>
    /// Exposes a writable Output and a readable Input for one message type.
    /// </summary>
    public interface IDuplexChannel<T>
    {
        /// <summary>
        /// Output and Input sides of the Channel
        /// </summary>
        ChannelWriter<T> Output { get; }
        ChannelReader<T> Input { get; }
    }
}
