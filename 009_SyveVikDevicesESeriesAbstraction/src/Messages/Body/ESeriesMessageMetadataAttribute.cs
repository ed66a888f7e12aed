using System;
using System.Composition;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Body
{
    /// <summary>
    /// Export metadata of a message value class: its type code on the wire.
    /// </summary>
    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class ESeriesMessageMetadataAttribute : Attribute
    {
        /// <summary>
        /// The type code.
        /// </summary>
        public byte TypeCode { get; set; }
    }
}
