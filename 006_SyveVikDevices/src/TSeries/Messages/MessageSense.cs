/*
 * Marks a message as command, response or notification for data contract serialization.
 */
using System.Runtime.Serialization;

namespace SyveVik.Devices.TSeries.Messages {
    [DataContract]
    public enum MessageSense {
        [EnumMember]
        Command,
        [EnumMember]
        Response,
        [EnumMember]
        Notification
    }
}
