/*
 * Writes an E-series message tree as JSON through a Utf8JsonWriter. Visit opens an outer object,
 * which is named when the context is a string, passes the message to VisitInternal, then closes
 * the object and flushes if asked. VisitInternal dispatches on the runtime type. Scalars become
 * numbers, booleans, strings or base64, and invalid messages become null. Maps and map-shaped
 * arrays become objects keyed by enum names, and other arrays become JSON arrays. A stack of
 * markers records when output is inside an array, so that an unkeyed map array can wrap itself in
 * its own object there.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Composite;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json
{
    public class JsonMessageSerializationVisitor : IESeriesMessageVisitor
    {
        /// <summary>
        /// A sentinel compared by reference, so it can never be confused with any other object that
        /// might sit on the stack.
        /// </summary>
        private static readonly object _inArrayToken = new object();
        /// <summary>
        /// Only the in-array sentinel is ever pushed. It is pushed when an array or time-array
        /// element list opens and popped after its last element, so the top shows whether the value
        /// being written is an array element.
        /// </summary>
        private readonly Stack<object> _tokenStack = new Stack<object>(2);
        private readonly Utf8JsonWriter _writer;
        /// <summary>
        /// Utf8JsonWriter buffers its output, so without a flush the bytes may not reach the
        /// destination.
        /// </summary>
        private readonly bool _flushOnComplete;
    
        /// <summary>
        /// Owns its writer, so flushing defaults to on and the JSON reaches the stream when Visit
        /// returns.
        /// </summary>
        public JsonMessageSerializationVisitor(Stream destination, bool prettyPrint = false, bool skipValidation = false, bool flushOnComplete = true)
        {
            _flushOnComplete = flushOnComplete;
            var options = new JsonWriterOptions() { Indented = prettyPrint, SkipValidation = skipValidation };
            _writer = new Utf8JsonWriter(destination, options);
        }

        /// <summary>
        /// Shares a writer that the caller owns, so flushing defaults to off and the caller decides
        /// when to flush.
        /// </summary>
        public JsonMessageSerializationVisitor(Utf8JsonWriter writer, bool flushOnComplete = false)
        {
            _flushOnComplete = flushOnComplete;
            _writer = writer;
        }

        public void Visit(ESeriesMessage message, object context = null)
        {
            // Example: WriteTypedMessage passes a field name such as "payload", giving
            // "payload":{...}. A null or non-string context opens an unnamed object instead.
            switch (context)
            {
                case string s:
                    _writer.WriteStartObject(s);
                    break;

                default:
                    _writer.WriteStartObject();
                    break;
            }

            // A null key makes the top-level message write its content straight into the object
            // opened above. For example, a map adds its entry as a property of that object.
            VisitInternal(null, message);
            _writer.WriteEndObject();

            if(_flushOnComplete)
                _writer.Flush();
        }

        private void VisitInternal(string key, ESeriesMessage message)
        {
            switch(message)
            {
                // A blank key writes a bare null, as an array element; otherwise it writes a named
                // null property.
                case ESeriesInvalidMessage _:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNullValue();
                    else
                        _writer.WriteNull(key);
                    break;

                // The map's enum key becomes the property name. With key "data" and an entry named
                // "temp" holding Int32 5, the output is "data":{"temp":5}. With no key, "temp":5
                // is written into whatever object is already open.
                case ESeriesMap map:
                    if (string.IsNullOrWhiteSpace(key))
                        VisitInternal(GetEnumName(map.Key), map.Message);
                    else
                    {
                        _writer.WriteStartObject(key);
                        VisitInternal(GetEnumName(map.Key), map.Message);
                        _writer.WriteEndObject();
                    }
                    break;

                // The wrapper adds no JSON level: the outer key passes straight to the inner
                // message.
                case ESeriesTypedMessage typedMessage:
                    VisitInternal(key, typedMessage.Message);
                    break;                
                
                // Listed ahead of the plain array case because the first matching case wins.
                case ESeriesTimeArray timeArray:
                    VisitTimeArray(key, timeArray);
                    break;

                case ESeriesArray arrayMessage:
                    // If the elements parse as a map array, the array is written as an object of
                    // named properties; otherwise each element becomes an entry of a JSON array.
                    if(ESeriesMapArray.TryParseArray(arrayMessage, out var maparray))
                    {
                        VisitMapArray(key, maparray);
                    }
                    else
                    {
                        VisitEnumerable(key, arrayMessage.Value);
                    }
                    break;

                case ESeriesDynamicArray dynamicArray:
                    if(ESeriesMapArray.TryParseDynamicArray(dynamicArray, out var mapdynamicarray))
                    {
                        VisitMapArray(key, mapdynamicarray);
                    }
                    else
                    {
                        VisitEnumerable(key, dynamicArray.Value);
                    }
                    break;

                // The JSON content is written through its ToString form as a string value, so it
                // appears escaped rather than as nested structure.
                case ESeriesJson jsonMessage:
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        _writer.WriteStringValue(jsonMessage.Json.ToString());
                    }
                    else
                    {
                        _writer.WriteString(key, jsonMessage.Json.ToString());
                    }
                    break;

                case ESeriesXml xmlMessage:
                    if (string.IsNullOrWhiteSpace(key))
                    {
                        _writer.WriteStringValue(xmlMessage.Element.ToString());
                    }
                    else
                    {
                        _writer.WriteString(key, xmlMessage.Element.ToString());
                    }
                    break;

                // The raw bytes are emitted as one base64 string, under the key or as a bare
                // element.
                case ESeriesRawData rawData:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteBase64StringValue(rawData.Value.Span);
                    else
                        _writer.WriteBase64String(key, rawData.Value.Span);
                    break;

                case ESeriesBoolean boolMessage:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteBooleanValue(boolMessage.Value);
                    else
                        _writer.WriteBoolean(key, boolMessage.Value);
                    break;

                // Each integer and float width uses a matching WriteNumber overload, with a named
                // property when a key is present and a bare value otherwise.
                case ESeriesUInt8 uint8:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(uint8.Value);
                    else
                        _writer.WriteNumber(key, uint8.Value);
                    break;

                case ESeriesInt8 int8:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(int8.Value);
                    else
                        _writer.WriteNumber(key, int8.Value);
                    break;

                case ESeriesUInt16 uint16:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(uint16.Value);
                    else
                        _writer.WriteNumber(key, uint16.Value);
                    break;

                case ESeriesInt16 int16:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(int16.Value);
                    else
                        _writer.WriteNumber(key, int16.Value);
                    break;

                case ESeriesUInt32 uint32:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(uint32.Value);
                    else
                        _writer.WriteNumber(key, uint32.Value);
                    break;

                case ESeriesInt32 int32:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(int32.Value);
                    else
                        _writer.WriteNumber(key, int32.Value);
                    break;

                case ESeriesUInt64 uint64:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(uint64.Value);
                    else
                        _writer.WriteNumber(key, uint64.Value);
                    break;

                case ESeriesInt64 int64:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(int64.Value);
                    else
                        _writer.WriteNumber(key, int64.Value);
                    break;

                case ESeriesFloat32 float32:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(float32.Value);
                    else
                        _writer.WriteNumber(key, float32.Value);
                    break;

                case ESeriesFloat64 float64:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteNumberValue(float64.Value);
                    else
                        _writer.WriteNumber(key, float64.Value);
                    break;

                // A null string is written as an empty string, not as JSON null.
                case ESeriesString stringMessage:
                    if (string.IsNullOrWhiteSpace(key))
                        _writer.WriteStringValue(stringMessage.Value ?? string.Empty);
                    else
                        _writer.WriteString(key, stringMessage.Value ?? string.Empty);
                    break;            
            }
        }

        /// <summary>
        /// A time array becomes an object with "frequency" and an "elements" array. For example,
        /// key "t", frequency 10 and Int32 elements 1 and 2 give
        /// "t":{"frequency":10,"elements":[1,2]}. The elements are written without keys.
        /// </summary>
        private void VisitTimeArray(string key, ESeriesTimeArray timeArray)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                _writer.WriteStartObject();
                _writer.WriteNumber("frequency", timeArray.Frequency);
                _writer.WriteStartArray("elements");
                // Marks the element list as an array, so an unkeyed map-array element wraps itself
                // in an object.
                _tokenStack.Push(_inArrayToken);
                foreach(var item in timeArray.Value)
                {
                    VisitInternal(null, item);
                }
                _tokenStack.Pop();
                _writer.WriteEndArray();
                _writer.WriteEndObject();
            }
            else
            {
                _writer.WriteStartObject(key);
                _writer.WriteNumber("frequency", timeArray.Frequency);
                _writer.WriteStartArray("elements");
                _tokenStack.Push(_inArrayToken);
                foreach (var item in timeArray.Value)
                {
                    VisitInternal(null, item);
                }
                _tokenStack.Pop();
                _writer.WriteEndArray();
                _writer.WriteEndObject();
            }
        }

        /// <summary>
        /// Here only a null or empty key counts as absent, so a whitespace-only key, which the
        /// scalar cases treat as absent, becomes the array's property name.
        /// </summary>
        private void VisitEnumerable(string key, IEnumerable<ESeriesMessage> values)
        {
            if(string.IsNullOrEmpty(key))
            {
                _writer.WriteStartArray();
                _tokenStack.Push(_inArrayToken); //begin building array

                foreach(var item in values)
                {
                    VisitInternal(null, item);
                }
                _tokenStack.Pop(); //remove array token, we're done with the array
                _writer.WriteEndArray();
            }
            else
            {
                _writer.WriteStartArray(key);
                _tokenStack.Push(_inArrayToken); //begin building array

                foreach (var item in values)
                {
                    VisitInternal(null, item);
                }
                _tokenStack.Pop(); //remove array token, we're done with the array
                _writer.WriteEndArray();
            }            
        }

        /// <summary>
        /// A keyed map array becomes a named object. An unkeyed one inside an array gets its own
        /// anonymous object, because bare properties cannot sit in an array. An unkeyed one outside
        /// an array adds its entries to the object already open.
        /// </summary>
        private void VisitMapArray(string key, ESeriesMapArray mapArray)
        {
            if (string.IsNullOrEmpty(key))
            {
                // Peeking an empty stack returns false, so at the top level the entries go
                // straight into the object opened by Visit.
                var isInArray = _tokenStack.TryPeek(out var token) && token.Equals(_inArrayToken); //before starting mapping, check if the map is within an array
                if(isInArray)
                    _writer.WriteStartObject(); //map array in an array
                foreach (var item in mapArray)
                {
                    VisitInternal(GetEnumName(item.Key), item.Message);
                }
                if (isInArray)
                    _writer.WriteEndObject();
            }
            else
            {
                _writer.WriteStartObject(key);
                foreach (var item in mapArray)
                {
                    VisitInternal(GetEnumName(item.Key), item.Message);
                }
                _writer.WriteEndObject();
            }
        }

        /// <summary>
        /// A blank name or the exact, case-sensitive name "unknown" falls back to the numeric id.
        /// For example, an enumeration with id 7 and name "unknown" yields the key "7".
        /// </summary>
        private string GetEnumName(Enumeration e)
        {
            if (string.IsNullOrWhiteSpace(e.Name) || e.Name == "unknown")
            {
                return e.Id.ToString();
            }
            return e.Name;
        }
    }
}
