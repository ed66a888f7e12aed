/*
 * Wraps an unsigned 64-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x08)]
    public class ESeriesUInt64 : ESeriesMessage<ulong>
    {
        public ESeriesUInt64() { }
        public ESeriesUInt64(ulong value) : base(value) { }

        /// <summary>
        /// Clone copies the ulong into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesUInt64(Value);
    }
}
