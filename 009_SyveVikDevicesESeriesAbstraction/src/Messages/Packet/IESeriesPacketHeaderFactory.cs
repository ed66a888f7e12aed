namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet
{
    /// <summary>
    /// Describes the packet header of a connection: its length, the id length within it, and which
    /// ids are accepted.
    /// </summary>
    public interface IESeriesPacketHeaderFactory
    {
        /// <summary>
        /// Whole header length: 2 length bytes, the id, 4 counter bytes
        /// </summary>
        int HeaderLength { get; }

        /// <summary>
        /// Number of device-id bytes, starting at byte 2
        /// </summary>
        int HeaderIdLength { get; }

        /// <summary>
        /// True when the id read from a header is acceptable
        /// </summary>
        bool IsIdValid(string deviceId);
    }
}
