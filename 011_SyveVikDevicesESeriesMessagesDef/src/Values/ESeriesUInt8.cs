/*
 * Wraps an unsigned 8-bit integer (byte) as an ESeries message that is exported for composition
 * with its type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x02)]
    public class ESeriesUInt8 : ESeriesMessage<byte>
    {
        public ESeriesUInt8() { }
        public ESeriesUInt8(byte value) : base(value) { }

        /// <summary>
        /// Clone copies the byte into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesUInt8(Value);
    }
}
