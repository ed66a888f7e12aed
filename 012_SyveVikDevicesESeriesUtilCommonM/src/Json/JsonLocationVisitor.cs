/*
 * Writes each location callback as one or more named properties through a Utf8JsonWriter supplied
 * by the caller. Every method writes a property name, so the caller must open a JSON object on the
 * writer before any callback runs. Nothing here opens or closes that object or flushes the writer.
 */
using System;
using System.Globalization;
using System.Text.Json;

namespace SyveVik.Devices.ESeries.Util.CommonMessages.Json
{
    // ReSharper disable once UnusedType.Global
    public class JsonLocationVisitor : LocationVisitor
    {
        /// <summary>
        /// Six fractional digits give microseconds; "Z" is literal text, so the value is converted
        /// to UTC before it is written.
        /// </summary>
        private const string Iso8601DateTimeFormat = "yyyy-MM-ddTHH:mm:ss.ffffffZ";
        
        private readonly Utf8JsonWriter _writer;

        /// <summary>
        /// The writer is only stored, never disposed, so the caller keeps ownership of it.
        /// </summary>
        public JsonLocationVisitor(Utf8JsonWriter writer)
        {
            _writer = writer;
        }

        public override void OnSpeedOverGround(in float speed)
        {
            _writer.WriteNumber("speed", speed);
        }

        public override void OnSatelliteCount(in byte satellites)
        {
            _writer.WriteNumber("satellites", satellites);
        }

        public override void OnHdop(in float hdop)
        {
            _writer.WriteNumber("hdop", hdop);
        }

        public override void OnAltitude(in float altitude)
        {
            _writer.WriteNumber("altitude", altitude);
        }

        public override void OnGnssFixTime(in DateTimeOffset time)
        {
            // The instant is written twice. The Unix milliseconds value drops sub-millisecond
            // precision, while the text form keeps microseconds.
            _writer.WriteNumber("fixTimeUtcMs", time.ToUnixTimeMilliseconds());
            _writer.WriteString("fixTimeUtc", time.ToUniversalTime().ToString(Iso8601DateTimeFormat, CultureInfo.InvariantCulture));
        }

        public override void OnLatLon(in double latitude, in double longitude)
        {
            _writer.WriteNumber("latitude", latitude);
            _writer.WriteNumber("longitude", longitude);
        }

        public override void OnProperty<T>(string key, T value)
        {
            // Every other property becomes a JSON string via ToString, so numbers and booleans
            // arrive quoted. A null reference value makes ToString throw NullReferenceException.
            _writer.WriteString(key, value.ToString());
        }
    }
}
