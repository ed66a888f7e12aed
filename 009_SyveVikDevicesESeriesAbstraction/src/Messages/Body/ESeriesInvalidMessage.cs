using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// The "no value" message, type code 0; it has no bytes on the wire.
    /// </summary>
    [DataContract]
    [ESeriesMessageMetadata(TypeCode = 0x00)]
    public class ESeriesInvalidMessage : ESeriesMessage
    {
        /// <summary>
        /// The shared instance; the message has no state.
        /// </summary>
        public static ESeriesInvalidMessage Default { get; } = new ESeriesInvalidMessage();

        /// <inheritdoc />
        public override object Clone() => this;

        /// <inheritdoc />
        public override string ToString() => string.Empty;
    }
}
