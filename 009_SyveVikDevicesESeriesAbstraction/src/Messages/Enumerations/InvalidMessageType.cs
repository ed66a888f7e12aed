using System.Runtime.Serialization;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations
{
    /// <summary>
    /// Value type of a message with no value (type code 0).
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class InvalidMessageType : Enumeration
    {
        /// <summary>
        /// The invalid value type (id 0).
        /// </summary>
        public static readonly InvalidMessageType Default = new InvalidMessageType("Invalid", "INVALID", 0);

        /// <summary>
        /// Creates a new instance of <see cref="InvalidMessageType"/>
        /// </summary>
        public InvalidMessageType(string name, string originalName, int id) : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="InvalidMessageType"/>
        /// </summary>
        public InvalidMessageType()
        {
        }
    }
}
