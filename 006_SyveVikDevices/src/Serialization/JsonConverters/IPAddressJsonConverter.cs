/*
 * Lets Newtonsoft.Json read and write IPAddress values as JSON strings. Reading parses a string
 * token and returns null for any other token, for text that does not parse, or when parsing
 * throws. Writing emits the address's ToString text.
 */
using Newtonsoft.Json;
using System;
using System.Net;

namespace SyveVik.Devices.Serialization.JsonConverters
{
    public class IPAddressJsonConverter : JsonConverter
    {

        public override bool CanConvert(Type objectType)
        {
            return typeof(IPAddress).IsAssignableFrom(objectType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            try
            {
                if (reader.TokenType == JsonToken.String)
                {
                    if (IPAddress.TryParse(reader.Value as string, out var address))
                    {
                        return address;
                    }
                    return null;
                }
            }
            catch (Exception)
            {                
                return null;
            }

            return null;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A null value also fails this test, so it is written as JSON null.
            if (!(value is IPAddress))
            {
                writer.WriteNull();
            }
            else
                writer.WriteValue((value as IPAddress).ToString());
        }

    }
}
