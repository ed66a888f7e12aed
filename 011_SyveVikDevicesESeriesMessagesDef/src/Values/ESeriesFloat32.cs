/*
 * Wraps a single-precision float as an ESeries message that is exported for composition with its
 * type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0A)]
    public class ESeriesFloat32 : ESeriesMessage<float>
    {
        public ESeriesFloat32() { }
        public ESeriesFloat32(float value) : base(value) { }

        /// <summary>
        /// Clone copies the float into a new instance.
        /// </summary>
        public override object Clone() => new ESeriesFloat32(Value);
    }
}
