using System;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// The routing header of a routed message.
    /// </summary>
    public interface IESeriesMessageHeader
    {
        /// <summary>
        /// Direction, segmentation, forwarding and acknowledge flags.
        /// </summary>
        MessageFlags Flags { get; set; }

        /// <summary>
        /// Location prefix of the addressed device.
        /// </summary>
        Enumeration LocationPrefix { get; set; }

        /// <summary>
        /// Location number of the addressed device.
        /// </summary>
        byte LocationNumber { get; set; }

        /// <summary>
        /// Component of the addressed device.
        /// </summary>
        Enumeration Component { get; set; }

        /// <summary>
        /// Instance of the addressed device.
        /// </summary>
        byte Instance { get; set; }

        /// <summary>
        /// Interface of the message.
        /// </summary>
        Enumeration Interface { get; set; }

        /// <summary>
        /// Class of the message within its interface.
        /// </summary>
        Enumeration Class { get; set; }

        /// <summary>
        /// Message type.
        /// </summary>
        Enumeration MessageType { get; set; }

        /// <summary>
        /// Length of what follows the header on the wire.
        /// </summary>
        ushort PayloadLength { get; set; }

        /// <summary>
        /// Reads the header from the start of <paramref name="buffer"/>.
        /// </summary>
        void Read(ReadOnlySpan<byte> buffer);

        /// <summary>
        /// Writes the header at the start of <paramref name="buffer"/>; the span is not advanced.
        /// </summary>
        void Write(ref Span<byte> buffer);
    }
}
