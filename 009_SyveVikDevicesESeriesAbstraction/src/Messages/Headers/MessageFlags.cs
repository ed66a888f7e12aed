using System;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// Flags byte of the routing header. Bit values: Upstream 0x01, Segmented 0x02, Forwarded 0x04,
    /// Acknowledge 0x08.
    /// </summary>
    [Flags]
    public enum MessageFlags : byte
    {
        /// <summary>
        /// Sent by the device towards the server or phone.
        /// </summary>
        Upstream = 0x01,

        /// <summary>
        /// The frame carries one segment of a larger message.
        /// </summary>
        Segmented = 0x02,

        /// <summary>
        /// The message was forwarded by another device.
        /// </summary>
        Forwarded = 0x04,

        /// <summary>
        /// The sender asks for an Ack or Nack.
        /// </summary>
        Acknowledge = 0x08,
    }
}
