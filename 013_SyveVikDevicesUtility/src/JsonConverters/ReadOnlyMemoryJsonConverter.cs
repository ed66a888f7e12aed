/*
 * Serializes ReadOnlyMemory<byte> for Newtonsoft.Json as a hyphen-separated hex string, such as
 * "0A-FF" for bytes 0x0A and 0xFF; reading is not supported.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;
using Newtonsoft.Json;

namespace SyveVik.Devices.Utility.JsonConverters
{
    public class ReadOnlyMemoryJsonConverter : JsonConverter<ReadOnlyMemory<byte>>
    {
        public override void WriteJson(JsonWriter writer, ReadOnlyMemory<byte> value, JsonSerializer serializer)
        {
            MemoryMarshal.TryGetArray(value, out ArraySegment<byte> temp);

            writer.WriteValue(BitConverter.ToString(temp.Array, temp.Offset, temp.Count));
        }

        public override ReadOnlyMemory<byte> ReadJson(JsonReader reader, Type objectType, ReadOnlyMemory<byte> existingValue, bool hasExistingValue, JsonSerializer serializer)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// With CanRead false the serializer does not call ReadJson, so this converter is only used
        /// when writing.
        /// </summary>
        public override bool CanRead => false;
    }
}
