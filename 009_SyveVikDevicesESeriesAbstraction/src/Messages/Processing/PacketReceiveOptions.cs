/*
 * Receive settings: the device id length and the largest accepted packet length.
 */
namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    public class PacketReceiveOptions
    {
        public int HeaderIdLength { get; set; }

        public int HeaderOverflowSize { get; set; }
    }
}
