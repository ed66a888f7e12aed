using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;

namespace SyveVik.Devices.ESeries.Abstractions.Messages
{
    /// <summary>
    /// A routed message of either schema version: the server's header, the routing header, the
    /// device's timestamp and the typed body.
    /// </summary>
    public interface IESeriesRoutedMessage
    {
        /// <summary>
        /// Data the server adds on receipt (device id, time, metadata).
        /// </summary>
        ESeriesServerHeader ServerHeader { get; set; }

        /// <summary>
        /// The routing header, V1 or V2 after the message's version.
        /// </summary>
        IESeriesMessageHeader MessageHeader { get; set; }

        /// <summary>
        /// The device's timestamp in milliseconds (UTC, or time since start-up).
        /// </summary>
        ulong DeviceTimestamp { get; set; }

        /// <summary>
        /// The message body.
        /// </summary>
        ESeriesTypedMessage TypedMessage { get; set; }
    }
}
