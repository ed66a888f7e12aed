/*
 * Wraps a string as an ESeries message whose Length is set from the value by the constructors and
 * the setter.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using System.Composition;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [DataContract]
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x0C)]
    public class ESeriesString : ESeriesMessage<string>
    {
        [DataMember]
        public ushort Length { get; set; }

        public ESeriesString() : base(string.Empty)
        {
            Length = 0;
        }

        public ESeriesString(string value) : base(value)
        {
            // Length is the UTF-16 char count of the string, not an encoded byte count, and a null
            // value throws here.
            Length = (ushort) value.Length;
        }

        [DataMember]
        public override string Value
        {
            get => _value;
            set
            {
                Length = (ushort) value.Length;
                _value = value;
            }
        }

        public override object Clone() => new ESeriesString(Value);
    }
}
