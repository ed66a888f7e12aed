/*
 * Treats the raw byte payload as ASCII-encoded JSON text, decoding it when Json is read and
 * re-encoding it when Json is set.
 */
using System;
using System.Buffers;
using System.Composition;
using System.Runtime.Serialization;
using System.Text;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SyveVik.Devices.ESeries.Messages.Default.Values
{
    [Export(typeof(ESeriesMessage))]
    [ESeriesMessageMetadata(TypeCode = 0x13)]
    public class ESeriesJson : ESeriesRawData
    {
        [IgnoreDataMember, JsonIgnore]
        private static readonly object _empty = new JObject();

        [IgnoreDataMember, JsonIgnore]
        public unsafe object Json
        {
            get
            {
                // A default or empty buffer returns one shared empty JObject instead of being
                // parsed, so every such caller gets the same instance.
                if (Value.Equals(default) || Value.IsEmpty)
                    return _empty;

                // Pins the memory so its pointer stays fixed while Length bytes are decoded as
                // ASCII; Length, not Value.Length, decides how many bytes are read.
                using (var pin = Value.Pin())
                {
                    return JsonConvert.DeserializeObject(Encoding.ASCII.GetString((byte*)pin.Pointer, Length));
                }
            }
            set
            {
                Value = Encoding.ASCII.GetBytes(JsonConvert.SerializeObject(value));
                Length = (ushort) Value.Length;
            }
        }

        public ESeriesJson() { }
        public ESeriesJson(ReadOnlyMemory<byte> memory) : base(memory) { }
        public ESeriesJson(byte[] value) : base(value) { }

        public override object Clone() => new ESeriesJson(Value.ToArray());
    }
}
