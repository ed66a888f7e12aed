/*
 * Wraps a signed 32-bit integer as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x07)]
    public class ESeriesInt32 : ESeriesMessage<int>
    {
        public ESeriesInt32() { }
        public ESeriesInt32(int value) : base(value) { }

        /// <summary>
        /// Clone copies the int into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesInt32(Value);
    }
}
