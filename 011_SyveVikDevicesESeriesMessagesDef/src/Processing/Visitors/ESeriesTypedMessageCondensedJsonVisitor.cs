/*
 * Serialises an ESeries message tree as compact JSON into a caller-supplied Newtonsoft
 * JsonTextWriter. Visit writes a "payload" property name, then VisitInternal writes the value by
 * recursing through containers. Typed wrappers are dropped, maps become single-key objects, time
 * arrays become objects with frequency and values, and other arrays become JSON arrays. Leaf
 * values are written directly, and raw bytes are written as Base64.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using Newtonsoft.Json;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Visitors
{
    public class ESeriesTypedMessageCondensedJsonVisitor : IESeriesMessageVisitor
    {
        /// <summary>
        /// Every case writes straight into this writer; nothing here flushes or closes it.
        /// </summary>
        private readonly JsonTextWriter _writer;

        public ESeriesTypedMessageCondensedJsonVisitor(JsonTextWriter writer)
        {
            _writer = writer;
        }
        
        /// <summary>
        /// The writer must already be inside an open JSON object, because a property name is
        /// written first. The context argument is not passed on and does not change the output.
        /// </summary>
        public void Visit(ESeriesMessage message, object? context = null)
        {
            _writer.WritePropertyName("payload");
            VisitInternal(message, context);
        }
        
        private void VisitInternal(ESeriesMessage message, object? context = null)
        {
            switch (message)
            {
                // Any message type that matches no case, and XML below, writes nothing.
                case ESeriesInvalidMessage _:
                    _writer.WriteStartObject();
                    _writer.WriteEndObject();
                    return;
                case ESeriesMap map:
                    _writer.WriteStartObject();
                    // For example, a map whose key name is "temp" holding an Int32 of 21 becomes
                    // {"temp":21}.
                    _writer.WritePropertyName(map.Key.Name);
                    VisitInternal(map.Message);
                    _writer.WriteEndObject();
                    return;
                case ESeriesTypedMessage typedMessage:
                    // The typed wrapper adds no JSON of its own; only its inner message appears.
                    VisitInternal(typedMessage.Message);
                    return;
                case ESeriesTimeArray timeArray:
                    // For example, frequency 10 with Int16 values 1 and 2 becomes
                    // {"frequency":10,"values":[1,2]}.
                    _writer.WriteStartObject();
                    _writer.WritePropertyName("frequency");
                    _writer.WriteValue(timeArray.Frequency);
                    _writer.WritePropertyName("values");
                    _writer.WriteStartArray();
                    foreach (var value in timeArray.Value)
                    {
                        VisitInternal(value);
                    }
                    _writer.WriteEndArray();
                    _writer.WriteEndObject();
                    return;
                case ESeriesArray array:
                    _writer.WriteStartArray();
                    foreach (var value in array.Value)
                    {
                        VisitInternal(value);
                    }
                    _writer.WriteEndArray();
                    return;
                case ESeriesBoolean boolean:
                    _writer.WriteValue(boolean.Value);
                    return;
                case ESeriesDynamicArray dynamicArray:
                    _writer.WriteStartArray();
                    foreach (var value in dynamicArray.Value)
                    {
                        VisitInternal(value);
                    }
                    _writer.WriteEndArray();
                    return;
                case ESeriesFloat32 float32:
                    _writer.WriteValue(float32.Value);
                    return;
                case ESeriesFloat64 float64:
                    _writer.WriteValue(float64.Value);
                    return;
                case ESeriesInt16 int16:
                    _writer.WriteValue(int16.Value);
                    return;
                case ESeriesInt32 int32:
                    _writer.WriteValue(int32.Value);
                    return;
                case ESeriesInt64 int64:
                    _writer.WriteValue(int64.Value);
                    return;
                case ESeriesInt8 int8:
                    _writer.WriteValue(int8.Value);
                    return;
                case ESeriesJson json:
                    // The JSON text is inserted verbatim as the value rather than as a quoted
                    // string.
                    _writer.WriteRawValue(json.Json.ToString());
                    return;
                case ESeriesXml _:
                    return;
                case ESeriesRawData raw:
                    // The bytes become a Base64 string; for example, bytes 1, 2, 3 become "AQID".
                    _writer.WriteValue(Convert.ToBase64String(raw.Value.ToArray()));
                    return;
                case ESeriesString @string:
                    _writer.WriteValue(@string.Value);
                    return;
                case ESeriesUInt16 uInt16:
                    _writer.WriteValue(uInt16.Value);
                    return;
                case ESeriesUInt32 uInt32:
                    _writer.WriteValue(uInt32.Value);
                    return;
                case ESeriesUInt64 uInt64:
                    _writer.WriteValue(uInt64.Value);
                    return;
                case ESeriesUInt8 uInt8:
                    _writer.WriteValue(uInt8.Value);
                    return;
            }
        }
    }
}
