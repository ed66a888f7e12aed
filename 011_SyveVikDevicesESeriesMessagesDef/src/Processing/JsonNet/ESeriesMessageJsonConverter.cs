/*
 * Serializes a tree of ESeries messages to JSON for Newtonsoft.Json by walking it recursively and
 * writing one JSON token per node. WriteJson picks a case by the message's runtime type. Scalars
 * become JSON primitives, array kinds become JSON arrays of recursed items, and typed wrappers are
 * written as their inner message. Maps and time arrays write properties, so they depend on an
 * object already being open; inside a map, NeedsEnclosingObject decides whether to open one. The
 * writer is the only state shared across the recursion.
 */
using System;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Newtonsoft.Json;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.JsonNet
{
    public class ESeriesMessageJsonConverter : JsonConverter
    {
        /// <summary>
        /// Nested messages recurse into this method directly rather than through the serializer, so
        /// the serializer is only passed along.
        /// </summary>
        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // A value that is not an ESeries message writes no token.
            if (!(value is ESeriesMessage inputMessage))
            {
                return;
            }

            switch (inputMessage)
            {
                // An invalid message becomes a JSON null wherever it sits. As a map value it gives
                // "key": null, because NeedsEnclosingObject returns false for it.
                case ESeriesInvalidMessage invalidMessage:
                    writer.WriteNull();
                    return;
                // The key is written as a property name, so the caller must already be inside a
                // JSON object. An inner message that writes properties goes inside a new object;
                // any other inner message is written as the property value.
                case ESeriesMap map:
                    writer.WritePropertyName(map.Key.Name);
                    var needsObject = NeedsEnclosingObject(map.Message);
                    if (needsObject)
                    {
                        writer.WriteStartObject();
                    }
                    WriteJson(writer, map.Message, serializer);
                    if (needsObject)
                    {
                        writer.WriteEndObject();
                    }
                    return;
                // The wrapper adds nothing to the output; the inner message is written at the same
                // nesting level.
                case ESeriesTypedMessage typedMessage:
                    WriteJson(writer, typedMessage.Message, serializer);
                    return;
                // This case writes two properties rather than a value, so it needs an open object.
                // As a map value it is wrapped, giving "k":{"frequency":…,"values":[…]}.
                case ESeriesTimeArray timeArray:
                    writer.WritePropertyName("frequency");
                    writer.WriteValue(timeArray.Frequency);
                    writer.WritePropertyName("values");
                    writer.WriteStartArray();
                    // Each item recurses in enumeration order between the array brackets.
                    foreach (var message in timeArray.Value)
                    {
                        WriteJson(writer, message, serializer);
                    }

                    writer.WriteEndArray();
                    return;
                case ESeriesArray array:
                    writer.WriteStartArray();
                    foreach (var message in array.Value)
                    {
                        WriteJson(writer, message, serializer);
                    }

                    writer.WriteEndArray();
                    return;
                case ESeriesBoolean boolean:
                    writer.WriteValue(boolean.Value);
                    return;
                case ESeriesDynamicArray dynamicArray:
                    writer.WriteStartArray();
                    foreach (var item in dynamicArray.Value)
                    {
                        WriteJson(writer, item, serializer);
                    }

                    writer.WriteEndArray();
                    return;
                case ESeriesFloat32 float32:
                    writer.WriteValue(float32.Value);
                    return;
                case ESeriesFloat64 float64:
                    writer.WriteValue(float64.Value);
                    return;
                case ESeriesInt16 int16:
                    writer.WriteValue(int16.Value);
                    return;
                case ESeriesInt32 int32:
                    writer.WriteValue(int32.Value);
                    return;
                case ESeriesInt64 int64:
                    writer.WriteValue(int64.Value);
                    return;
                case ESeriesInt8 int8:
                    writer.WriteValue(int8.Value);
                    return;
                case ESeriesJson json:
                    return;
                case ESeriesXml xml:
                    return;
                case ESeriesRawData rawData:
                    writer.WriteValue(rawData.Value.ToArray());
                    return;
                case ESeriesString str:
                    writer.WriteValue(str.Value);
                    return;
                case ESeriesUInt16 uInt16:
                    writer.WriteValue(uInt16.Value);
                    return;
                case ESeriesUInt32 uInt32:
                    writer.WriteValue(uInt32.Value);
                    return;
                case ESeriesUInt64 uInt64:
                    writer.WriteValue(uInt64.Value);
                    return;
                case ESeriesUInt8 uInt8:
                    writer.WriteValue(uInt8.Value);
                    return;
            }
        }

        /// <summary>
        /// Returns true when a map value must be wrapped in braces. That covers a nested map, a
        /// time array, Json and Xml messages, and anything that is not an ESeries message,
        /// including null, which then yields an empty object.
        /// </summary>
        private static bool NeedsEnclosingObject(object message)
        {
            // Typed wrappers are transparent in WriteJson, so they are peeled off until the real
            // message is reached. For example, a typed message holding a time array resolves to
            // the time array, and the method returns true.
            while (!(message is ESeriesInvalidMessage) && !(message is ESeriesMap)
                   && message is ESeriesTypedMessage typedMessage)
            {
                message = typedMessage.Message;
            }

            // Invalid messages are written as a bare null, which needs no surrounding object.
            if (message is ESeriesInvalidMessage)
            {
                return false;
            }

            return !(message is ESeriesMessage) || message is ESeriesMap || message is ESeriesTimeArray
                   || message is ESeriesJson || message is ESeriesXml;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.StartArray)
            {
                
            }
            return null;
        }

        /// <summary>
        /// Accepts ESeriesMessage and every type derived from it, so all message subclasses are
        /// routed to this converter.
        /// </summary>
        public override bool CanConvert(Type objectType)
        {
            return typeof(ESeriesMessage).IsAssignableFrom(objectType);
        }
    }
}
