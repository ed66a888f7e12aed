/*
 * Wraps a signed 64-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x09)]
    public class ESeriesInt64 : ESeriesMessage<long>
    {
        public ESeriesInt64() { }
        public ESeriesInt64(long value) : base(value) { }

        /// <summary>
        /// Clone copies the long into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesInt64(Value);
    }
}
