/*
 * Turns raw sensor values into typed readings. ParseAPIValues reads a JSON object and emits one
 * reading per recognised key, while Parse converts a single Unknown reading to the concrete type
 * matching its Phenomenon id. Each concrete nested type fixes its Phenomenon from a MessageMapKey
 * entry. The generic layers add a typed Value and, for temperature and weight, a Threshold.
 * SortOrder ranks the three temperature and weight types 3, 2 and 1; every other type keeps the
 * default 0.
 */
using SyveVik.Devices.ESeries.Enumerations.Default;
using Newtonsoft.Json.Linq;
using Serilog;
using System;
using System.Collections.Generic;

namespace Pelvario.DeviceInstaller.Core.Models
{
    public abstract class SensorReading
    {
        public DateTime? DateUpdated { get; set; }
        public abstract int Phenomenon { get; set; }
        internal virtual int SortOrder { get; }

        /// <summary>
        /// The date is converted to local time once and shared by every reading built. The model
        /// decides what InThreshold means: "414" gives TemperatureCelsius, "415" gives Kilograms,
        /// and any other model ignores the key.
        /// </summary>
        public static List<SensorReading> ParseAPIValues(string model, string value, DateTime? dateUpdated)
        {
            var localDateUpdated = dateUpdated?.ToLocalTime();
            var sensorReadings = new List<SensorReading>();

            // Any failure is logged, and the readings built so far are returned, so the result can
            // be partial. For example, a valid OpenClose followed by a non-numeric internal
            // temperature yields a one-item list.
            try
            {
                var jObject = JObject.Parse(value);

                // bool.Parse accepts the token text case-insensitively, so both a JSON true (text
                // "True") and a string "true" parse.
                if (jObject.ContainsKey(MessageMapKey.OpenClose.Name))
                    sensorReadings.Add(new OpenClose { Value = bool.Parse(jObject.GetValue(MessageMapKey.OpenClose.Name).ToString()), DateUpdated = localDateUpdated });

                if (jObject.ContainsKey(MessageMapKey.LoadedUnloaded.Name))
                    sensorReadings.Add(new LoadedEmpty { Value = bool.Parse(jObject.GetValue(MessageMapKey.LoadedUnloaded.Name).ToString()), DateUpdated = localDateUpdated });

                if (model == "414" && jObject.ContainsKey(MessageMapKey.InThreshold.Name))
                    sensorReadings.Add(new TemperatureCelsius { Value = float.Parse(jObject.GetValue(MessageMapKey.InThreshold.Name).ToString()), DateUpdated = localDateUpdated });

                if (model == "415" && jObject.ContainsKey(MessageMapKey.InThreshold.Name))
                    sensorReadings.Add(new Kilograms { Value = float.Parse(jObject.GetValue(MessageMapKey.InThreshold.Name).ToString()), DateUpdated = localDateUpdated });

                if (jObject.ContainsKey(MessageMapKey.InternalTemperatureCelsius.Name))
                    sensorReadings.Add(new InternalTemperatureCelsius { Value = float.Parse(jObject.GetValue(MessageMapKey.InternalTemperatureCelsius.Name).ToString()), DateUpdated = localDateUpdated });

                return sensorReadings;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Could not parse Sensor Readings");
                return sensorReadings;
            }
        }

        /// <summary>
        /// Tests the Phenomenon id against each known key in turn and returns the first match, with
        /// Value parsed to that type. The date is passed through unchanged, not converted to local
        /// time. For example, the Kilograms id with "12.5" gives Kilograms 12.5, but with "abc"
        /// gives Unknown "abc".
        /// </summary>
        public static SensorReading Parse(Unknown sensorReading)
        {
            var v = sensorReading.Value;
            var d = sensorReading.DateUpdated;

            try
            {

                if (sensorReading.Phenomenon == MessageMapKey.OpenClose.Id)
                    return new OpenClose { Value = bool.Parse(v), DateUpdated = d };

                if (sensorReading.Phenomenon == MessageMapKey.LoadedUnloaded.Id)
                    return new LoadedEmpty { Value = bool.Parse(v), DateUpdated = d };

                if (sensorReading.Phenomenon == MessageMapKey.InternalTemperatureCelsius.Id)
                    return new InternalTemperatureCelsius { Value = float.Parse(v), DateUpdated = d };

                if (sensorReading.Phenomenon == MessageMapKey.TemperatureCelsius.Id)
                    return new TemperatureCelsius { Value = float.Parse(v), DateUpdated = d };

                if (sensorReading.Phenomenon == MessageMapKey.Kilograms.Id)
                    return new Kilograms { Value = float.Parse(v), DateUpdated = d };

                // An unrecognised id keeps the raw string in a fresh Unknown rather than returning
                // the input instance.
                return new Unknown { Value = v, DateUpdated = d };
            }
            catch (FormatException)
            {
                return new Unknown { Value = v, DateUpdated = d };
            }
        }

        public class OpenClose : SensorReading<bool>
        {
            public override int Phenomenon { get; set; } = MessageMapKey.OpenClose.Id;
        }

        public class LoadedEmpty : SensorReading<bool>
        {
            public override int Phenomenon { get; set; } = MessageMapKey.LoadedUnloaded.Id;
        }

        public class InternalTemperatureCelsius : SensorReading<float>
        {
            public override int Phenomenon { get; set; } = MessageMapKey.InternalTemperatureCelsius.Id;
            internal override int SortOrder => 3;
        }

        public class TemperatureCelsius : ThresholdSensorReading<float>
        {
            public override int Phenomenon { get; set; } = MessageMapKey.TemperatureCelsius.Id;
            internal override int SortOrder => 2;
        }

        public class Kilograms : ThresholdSensorReading<float>
        {
            public override int Phenomenon { get; set; } = MessageMapKey.Kilograms.Id;
            internal override int SortOrder => 1;
        }

        /// <summary>
        /// Phenomenon has no initialiser here, so it stays 0 until the caller sets it.
        /// </summary>
        public class Unknown : SensorReading<string>
        {
            public override int Phenomenon { get; set; }
        }

    }

    public abstract class SensorReading<T> : SensorReading
    {
        public T Value { get; set; }
    }

    /// <summary>
    /// Only TemperatureCelsius and Kilograms derive from this, matching the two readings
    /// ParseAPIValues builds from InThreshold.
    /// </summary>
    public abstract class ThresholdSensorReading<T> : SensorReading<T>
    {
        public ThresholdValue Threshold { get; set; }
    }
}
