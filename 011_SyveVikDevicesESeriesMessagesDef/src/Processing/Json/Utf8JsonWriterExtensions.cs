/*
 * Extension methods for Utf8JsonWriter that each write one named property, so the writer must
 * already be inside an open object. Timestamps become an object holding both the Unix milliseconds
 * and a UTC ISO 8601 string. Enums become their name, or their numeric id when unnamed. Typed
 * messages are handed to JsonMessageSerializationVisitor with the field name as its context.
 */
using System;
using System.Globalization;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json
{
    public static class Utf8JsonWriterExtensions
    {
        /// <summary>
        /// T and Z are copied as literal characters, so the value must already be in UTC. Six
        /// fractional digits give microseconds; for example, utcMs 0 gives
        /// "1970-01-01T00:00:00.000000Z".
        /// </summary>
        private const string Iso8601DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.ffffffZ";

        /// <summary>
        /// FromUnixTimeMilliseconds throws ArgumentOutOfRangeException for values outside years
        /// 0001 to 9999. Its result has zero offset, so the literal Z is correct.
        /// </summary>
        public static void WriteTimestamp(this Utf8JsonWriter writer, string name, long utcMs)
        {
            writer.WriteStartObject(name);
            writer.WriteNumber("utcMs", utcMs);
            writer.WriteString("iso8601", DateTimeOffset.FromUnixTimeMilliseconds(utcMs).ToString(Iso8601DateTimeFormat, CultureInfo.InvariantCulture));
            writer.WriteEndObject();
        }

        public static void WriteTimestamp(this Utf8JsonWriter writer, string name, DateTimeOffset datetime)
        {
            writer.WriteStartObject(name);
            // The millisecond count truncates finer ticks while the ISO string keeps microseconds.
            // For example, 12:00:00.1234567 gives utcMs ending in 123 and ".123456Z".
            writer.WriteNumber("utcMs", datetime.ToUnixTimeMilliseconds());
            writer.WriteString("iso8601", datetime.ToUniversalTime().ToString(Iso8601DateTimeFormat, CultureInfo.InvariantCulture));
            writer.WriteEndObject();
        }

        /// <summary>
        /// The visitor shares this writer and does not flush it. The typed message is written as
        /// fieldName:{...}, and the writer is returned so calls can be chained.
        /// </summary>
        public static Utf8JsonWriter WriteTypedMessage(this Utf8JsonWriter writer, ESeriesTypedMessage message, string fieldName)
        {
            var visitor = new JsonMessageSerializationVisitor(writer);
            visitor.Visit(message, fieldName);
            return writer;
        }

        /// <summary>
        /// Uses the same fallback as the visitor's key naming. An id of 3 with a blank name writes
        /// the number 3, while a named value writes its name as a string.
        /// </summary>
        public static Utf8JsonWriter WriteEnum(this Utf8JsonWriter writer, string name, Enumeration e)
        {
            if (string.IsNullOrWhiteSpace(e.Name) || e.Name == "unknown")
            {
                writer.WriteNumber(name, e.Id);
            }
            else
            {
                writer.WriteString(name, e.Name);
            }
            return writer;
        }
    }
}
