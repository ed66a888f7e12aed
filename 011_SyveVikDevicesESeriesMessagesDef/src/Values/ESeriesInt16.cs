/*
 * Wraps a signed 16-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x05)]
    public class ESeriesInt16 : ESeriesMessage<short>
    {
        public ESeriesInt16() { }
        public ESeriesInt16(short value) : base(value) { }

        /// <summary>
        /// Clone copies the short into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesInt16(Value);
    }
}
