/*
 * Wraps an unsigned 32-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x06)]
    public class ESeriesUInt32 : ESeriesMessage<uint>
    {
        public ESeriesUInt32() { }
        public ESeriesUInt32(uint value) : base(value) { }

        /// <summary>
        /// Clone copies the uint into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesUInt32(Value);
    }
}
