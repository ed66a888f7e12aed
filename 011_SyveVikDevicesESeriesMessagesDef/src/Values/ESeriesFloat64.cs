/*
 * Wraps a double-precision number as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0B)]
    public class ESeriesFloat64 : ESeriesMessage<double>
    {
        public ESeriesFloat64() { }
        public ESeriesFloat64(double value) : base(value) { }

        /// <summary>
        /// Clone copies the double into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesFloat64(Value);
    }
}
