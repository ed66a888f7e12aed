using System;
using System.Composition;
using System.Runtime.Serialization;
using System.Text;
using System.Xml.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using Newtonsoft.Json;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    /// <summary>
    /// XML text held as ASCII bytes in the raw-data buffer, under type code 0x12.
    /// </summary>
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x12)]
    public class ESeriesXml : ESeriesRawData
    {
        /// <summary>
        /// The element the bytes hold; null when there are none.
        /// </summary>
        [IgnoreDataMember, JsonIgnore]
        public XElement Element
        {
            get => Value.IsEmpty ? null : XElement.Parse(Encoding.ASCII.GetString(Value.Span));
            set => Value = Encoding.ASCII.GetBytes(value.ToString(SaveOptions.DisableFormatting));
        }

        /// <summary>
        /// Creates an empty XML message.
        /// </summary>
        public ESeriesXml() { }

        /// <summary>
        /// Creates an XML message over the given bytes.
        /// </summary>
        public ESeriesXml(ReadOnlyMemory<byte> memory) : base(memory) { }

        /// <summary>
        /// Copies the bytes into a new XML message.
        /// </summary>
        public override object Clone() => new ESeriesXml(Value.ToArray());
    }
}
