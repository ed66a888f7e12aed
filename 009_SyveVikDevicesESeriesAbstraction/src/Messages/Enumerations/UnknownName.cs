using System.Runtime.Serialization;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations
{
    /// <summary>
    /// A code read from the wire whose enumeration is not known yet; its name is "unknown".
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class UnknownName : Enumeration
    {
        /// <summary>
        /// The name every unknown value carries.
        /// </summary>
        public const string Unknown = "unknown";

        /// <summary>
        /// Creates a new instance of <see cref="UnknownName"/>
        /// </summary>
        public UnknownName(string name, string originalName, int id) : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="UnknownName"/>
        /// </summary>
        public UnknownName()
        {
        }

        /// <summary>
        /// An unknown value with id 0.
        /// </summary>
        public static UnknownName FromZero => FromValue(0);

        /// <summary>
        /// An unknown value with the given id.
        /// </summary>
        public static UnknownName FromValue(int id) => new UnknownName(Unknown, Unknown, id);
    }
}
