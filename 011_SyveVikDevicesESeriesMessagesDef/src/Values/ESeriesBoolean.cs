/*
 * Wraps a bool as an ESeries message that is exported for composition under its type-code tag.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x01)]
    public class ESeriesBoolean : ESeriesMessage<bool>
    {
        public ESeriesBoolean() {}
        /// <summary>
        /// A call with no arguments binds to the parameterless constructor above, not to this one
        /// with its false default.
        /// </summary>
        public ESeriesBoolean(bool value = false) : base(value) {}

        public override object Clone() => new ESeriesBoolean(Value);
    }
}
