/*
 * Wraps an unsigned 16-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x04)]
    public class ESeriesUInt16 : ESeriesMessage<ushort>
    {
        public ESeriesUInt16() { }
        public ESeriesUInt16(ushort value) : base(value) { }

        /// <summary>
        /// Clone copies the ushort into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesUInt16(Value);
    }
}
