/*
 * Turns location messages into typed callbacks. Visit unwraps typed wrappers and arrays down to
 * key/value maps, and EvalMap routes each map by its key to a small parser that checks the payload
 * type and calls the matching abstract On... method. A subclass implements those callbacks and
 * receives each field as it is found. Nothing is stored between calls, so a message holding
 * several maps yields separate callbacks in the order the maps arrive. Payloads of an unexpected
 * type are dropped without a callback. Any map whose payload is a plain value is also reported
 * through OnProperty under its key name.
 */
using System;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Composite;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public abstract class LocationVisitor : IESeriesMessageVisitor, ILocationVisitor, IPropertyVisitor
    {
        public abstract void OnSpeedOverGround(in float speed);

        public abstract void OnSatelliteCount(in byte satellites);

        public abstract void OnHdop(in float time);

        public abstract void OnAltitude(in float altitude);

        public abstract void OnGnssFixTime(in DateTimeOffset time);

        public abstract void OnLatLon(in double lat, in double lon);

        /// <summary>
        /// Receives loosely typed fields: known keys whose payload is a value, keys named unknown
        /// (keyed by their numeric key as a string), and the diagnostic time to fix as a decimal
        /// string; when called through dynamic, T is the runtime type of the argument.
        /// </summary>
        public abstract void OnProperty<T>(string key, T value);

        /// <summary>
        /// Accepts a map, a typed wrapper or an array of maps; a typed wrapper is unwrapped
        /// recursively, so nesting of any depth ends at the maps inside, and any other message kind
        /// throws. The context argument is not read.
        /// </summary>
        public void Visit(ESeriesMessage message, object? context = null)
        {
            switch (message)
            {
                case ESeriesMap map:
                    {
                        EvalMap(map);
                        break;
                    }

                case ESeriesTypedMessage tmsg:
                    {
                        Visit(tmsg.Message);
                        break;
                    }

                case ESeriesArray arr:
                    {
                        // Each element is handled as one map, so an array of three maps gives
                        // three EvalMap calls in element order.
                        foreach (ESeriesMap map in arr.ElementsAs<ESeriesMap>())
                        {
                            EvalMap(map);
                        }

                        break;
                    }

                default:
                    {
                        throw new Exception("Invalid message found in LocationEvent");
                    }
            }
        }

        private void EvalMap(ESeriesMap map)
        {
            if (map.Key == MessageMapKey.GnssFixLatlon)
            {
                if (TryParseLatLon(map.Message, out LatLon latlon))
                {
                    OnLatLon(latlon.Latitude, latlon.Longitude);
                }
            }
            else if (map.Key == MessageMapKey.GnssFixTime)
            {
                if (TryParseFixTime(map.Message, out DateTimeOffset datetime))
                {
                    OnGnssFixTime(datetime);
                }
            }
            else if (map.Key == MessageMapKey.GnssFixAltitude)
            {
                ParseAlt(map.Message);
            }
            else if (map.Key == MessageMapKey.GnssFixHdop)
            {
                ParseFixHdop(map.Message);
            }
            else if (map.Key == MessageMapKey.GnssFixSatellites)
            {
                ParseFixSatellites(map.Message);
            }
            else if (map.Key == MessageMapKey.GnssFixSpeedOverGround)
            {
                ParseFixSog(map.Message);
            }
            else if (map.Key == MessageMapKey.GnssDiagnosticTimeToFix)
            {
                ParseDiagnosticTimeToFix(map.Message);
            }
            else if (map.Key.Name == "unknown")
            {
                ParseUnknown(map.NumericKey, map.Type.Name, map.Message);
            }

            // Runs after the key branch for every map, so a known key with a value payload
            // produces both its dedicated callback and this OnProperty, and an unknown key
            // produces a second OnProperty under the name unknown.
            if (map.Message.IsValue())
            {
                try
                {
                    // Value is read through dynamic, so T in OnProperty is the runtime type of
                    // Value; any exception, whether from the binder or from the override, is
                    // caught and ignored, and the remaining maps are still processed.
                    OnProperty(map.Key.Name, ((dynamic)map.Message).Value);
                }
                catch (Exception)
                {
                }
            }
        }

        /// <summary>
        /// Reads a UTC fix time from a map array; returns false, with datetime left at default, if
        /// the message is not a map array, a field has another type, or the values do not form a
        /// valid time.
        /// </summary>
        protected bool TryParseFixTime(ESeriesMessage message, out DateTimeOffset datetime)
        {
            datetime = default;

            if (!ESeriesMapArray.TryParse(message, out var mapArray))
            {
                return false;
            }

            // All six fields must match these exact types: year and second are 16-bit values, the
            // rest 8-bit.
            if (!mapArray[MessageMapKey.UtcYear].Is<ESeriesUInt16>(out ESeriesUInt16 year)
                || !mapArray[MessageMapKey.UtcMonth].Is<ESeriesUInt8>(out ESeriesUInt8 month)
                || !mapArray[MessageMapKey.UtcDay].Is<ESeriesUInt8>(out ESeriesUInt8 day)
                || !mapArray[MessageMapKey.UtcHour].Is<ESeriesUInt8>(out ESeriesUInt8 hour)
                || !mapArray[MessageMapKey.UtcMinute].Is<ESeriesUInt8>(out ESeriesUInt8 minute)
                || !mapArray[MessageMapKey.UtcSecond].Is<ESeriesUInt16>(out ESeriesUInt16 alteredSecond))
            {
                return false;
            }

            // UtcSecond carries milliseconds within the minute: 12345 gives second 12 and
            // millisecond 345. A value of 60000 or more, or an impossible date, makes this
            // constructor throw ArgumentOutOfRangeException, and the result is then false.
            try
            {
                datetime = new DateTimeOffset(
                    year.Value,
                    month.Value,
                    day.Value,
                    hour.Value,
                    minute.Value,
                    alteredSecond.Value / 1000,
                    alteredSecond.Value % 1000,
                    offset: TimeSpan.Zero);
            }
            catch (ArgumentOutOfRangeException)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Accepts only an array of exactly two Float32 entries, latitude first; for example
        /// [59.91f, 10.75f] gives latitude 59.91 and longitude 10.75, while a three-element array
        /// returns false.
        /// </summary>
        protected bool TryParseLatLon(ESeriesMessage message, out LatLon latlon)
        {
            latlon = default;

            if (!message.Is<ESeriesArray>(out ESeriesArray arr))
            {
                return false;
            }

            ESeriesMessage[] latLonArray = arr.Value.ToArray();
            if (latLonArray.Length != 2)
            {
                return false;
            }

            // NaN marks an entry that was not Float32, so a Float32 entry that holds NaN is
            // rejected as well.
            float lat = float.NaN;
            float lon = float.NaN;

            if (latLonArray[0] is ESeriesFloat32 floatLat)
            {
                lat = floatLat.Value;
            }

            if (latLonArray[1] is ESeriesFloat32 floatLon)
            {
                lon = floatLon.Value;
            }

            if (float.IsNaN(lat) || float.IsNaN(lon))
            {
                return false;
            }

            latlon = new LatLon(lat, lon);
            return true;
        }

        private void ParseUnknown(ushort mapNumericKey, string name, ESeriesMessage mapMessage)
        {
            // Passes the message itself rather than its Value; through dynamic, T becomes the
            // message's runtime type.
            OnProperty(mapNumericKey.ToString(), (dynamic)mapMessage);
        }

        /// <summary>
        /// A payload of any other type returns without a callback; the other Parse helpers below do
        /// the same.
        /// </summary>
        private void ParseFixHdop(ESeriesMessage mapMessage)
        {
            if (!mapMessage.Is(out ESeriesFloat32 hdop))
            {
                return;
            }

            // Copied to a local so it can be passed by in reference.
            float alt = hdop.Value;
            OnHdop(in alt);
        }

        private void ParseFixSatellites(ESeriesMessage mapMessage)
        {
            if (!mapMessage.Is(out ESeriesUInt8 sats))
            {
                return;
            }

            byte sat = sats.Value;
            OnSatelliteCount(in sat);
        }

        private void ParseFixSog(ESeriesMessage mapMessage)
        {
            if (!mapMessage.Is(out ESeriesFloat32 sog))
            {
                return;
            }

            float speed = sog.Value;
            OnSpeedOverGround(in speed);
        }

        private void ParseDiagnosticTimeToFix(ESeriesMessage mapMessage)
        {
            if (!mapMessage.Is(out ESeriesUInt32 toFix))
            {
                return;
            }

            // Time to fix is reported as a decimal string through OnProperty rather than through a
            // typed callback; if the payload also counts as a value, EvalMap reports it a second
            // time with the raw number.
            OnProperty(MessageMapKey.GnssDiagnosticTimeToFix.Name, toFix.Value.ToString());
        }

        private void ParseAlt(ESeriesMessage message)
        {
            if (!message.Is(out ESeriesFloat32 altitude))
            {
                return;
            }

            float alt = altitude.Value;
            OnAltitude(in alt);
        }
    }
}
