using System.Runtime.Serialization;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations
{
    /// <summary>
    /// Enumeration value with no meaning of its own, the default of identifiers and headers.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class GenericEnum : Enumeration
    {
        /// <summary>
        /// Not available (id 0).
        /// </summary>
        public static readonly GenericEnum NA = new GenericEnum("NA", "NA", 0);

        /// <summary>
        /// Creates a new instance of <see cref="GenericEnum"/>
        /// </summary>
        public GenericEnum(string name, string originalName, int id) : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="GenericEnum"/>
        /// </summary>
        public GenericEnum()
        {
        }
    }
}
