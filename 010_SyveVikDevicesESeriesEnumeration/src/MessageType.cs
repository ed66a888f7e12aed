using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Type of a routed message, carried in one header byte. Codes: Na 0, then 1-12 in the order
    /// below, Wildcard 255.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class MessageType : Enumeration
    {
        /// <summary>
        /// Na
        /// </summary>
        public static readonly MessageType Na = new MessageType("Na", "MESSAGE_TYPE_NA", 0);

        /// <summary>
        /// Command
        /// </summary>
        public static readonly MessageType Command = new MessageType("Command", "MESSAGE_TYPE_COMMAND", 1);

        /// <summary>
        /// Response
        /// </summary>
        public static readonly MessageType Response = new MessageType("Response", "MESSAGE_TYPE_RESPONSE", 2);

        /// <summary>
        /// Configuration
        /// </summary>
        public static readonly MessageType Configuration = new MessageType("Configuration", "MESSAGE_TYPE_CONFIGURATION", 3);

        /// <summary>
        /// Ack
        /// </summary>
        public static readonly MessageType Ack = new MessageType("Ack", "MESSAGE_TYPE_ACK", 4);

        /// <summary>
        /// Nack
        /// </summary>
        public static readonly MessageType Nack = new MessageType("Nack", "MESSAGE_TYPE_NACK", 5);

        /// <summary>
        /// Alert
        /// </summary>
        public static readonly MessageType Alert = new MessageType("Alert", "MESSAGE_TYPE_ALERT", 6);

        /// <summary>
        /// Diagnostic
        /// </summary>
        public static readonly MessageType Diagnostic = new MessageType("Diagnostic", "MESSAGE_TYPE_DIAGNOSTIC", 7);

        /// <summary>
        /// Error
        /// </summary>
        public static readonly MessageType Error = new MessageType("Error", "MESSAGE_TYPE_ERROR", 8);

        /// <summary>
        /// Fota
        /// </summary>
        public static readonly MessageType Fota = new MessageType("Fota", "MESSAGE_TYPE_FOTA", 9);

        /// <summary>
        /// Location
        /// </summary>
        public static readonly MessageType Location = new MessageType("Location", "MESSAGE_TYPE_LOCATION", 10);

        /// <summary>
        /// SensorChange
        /// </summary>
        public static readonly MessageType SensorChange = new MessageType("SensorChange", "MESSAGE_TYPE_SENSOR_CHANGE", 11);

        /// <summary>
        /// SensorStatus
        /// </summary>
        public static readonly MessageType SensorStatus = new MessageType("SensorStatus", "MESSAGE_TYPE_SENSOR_STATUS", 12);

        /// <summary>
        /// Wildcard
        /// </summary>
        public static readonly MessageType Wildcard = new MessageType("Wildcard", "MESSAGE_TYPE_WILDCARD", 255);

        /// <summary>
        /// Creates a new instance of <see cref="MessageType"/>
        /// </summary>
        public MessageType(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="MessageType"/>
        /// </summary>
        public MessageType()
        {
        }

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static MessageType()
        {
            CacheTypeMembers<MessageType>(null);
        }
    }
}
