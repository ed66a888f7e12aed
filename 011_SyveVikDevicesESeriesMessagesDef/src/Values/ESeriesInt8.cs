/*
 * Wraps a signed 8-bit integer (sbyte) as an ESeries message that is exported for composition with
 * its type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x03)]
    public class ESeriesInt8 : ESeriesMessage<sbyte>
    {
        public ESeriesInt8() { }
        public ESeriesInt8(sbyte value) : base(value) { }

        /// <summary>
        /// Clone copies the sbyte into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesInt8(Value);
    }
}
