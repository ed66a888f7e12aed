/*
 * Identifies a unit by serial number, board number, model and DeviceIdentifier, and supplies
 * serial number patterns and model checks. The nested Models class compares model strings with
 * fixed constants to classify a unit and pick its messaging version. TryParseSensorModel takes a
 * sensor's model digits directly from its serial number.
 */
using Pelvario.DeviceInstaller.Core.Models;
using System;
using System.Linq;
using System.Text.RegularExpressions;
namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public class UnitInfo : ISensorIdentifier
    {
        public UnitInfo(string serialNumber, string boardNumber, string model, DeviceIdentifier deviceIdentifier)
        {
            SerialNumber = serialNumber;
            BoardNumber = boardNumber;
            Model = model;
            DeviceIdentifier = deviceIdentifier;
        }

        public UnitInfo()
        {
        }

        /// <summary>
        /// Example: "E5AB12345" matches, being E, one digit, two upper-case letters and five
        /// digits; leading whitespace is allowed.
        /// </summary>
        private static readonly string DeviceSerialNumberPattern = @"^\s*E\d[A-Z]{2}\d{5}\s*";
        public static readonly Regex DeviceSerialNumberRegex = new Regex(DeviceSerialNumberPattern);

        /// <summary>
        /// The pattern has no anchors, so it matches a qualifying run anywhere inside a longer
        /// string.
        /// </summary>
        private static readonly string BiqWiqSerialNumberPattern = @"(B|W){1}[0-3A-Z]{1}[0-9A-Z]{1}[0-9A-Z]{1}[00-99]{2}[01-53]{1}[0-9][^EILOQSU]{3}[A-Z]{1}";
        public static readonly Regex BiqWiqSerialNumberRegex = new Regex(BiqWiqSerialNumberPattern);

        /// <summary>
        /// Anchored at both ends apart from surrounding whitespace; the model group captures the
        /// three digits after W, which start with 4.
        /// </summary>
        private static readonly string SensorSerialNumberPattern = @"^\s*W(?<model>4\d{2})[A-Z]{2}\d{6}\s*$";
        public static readonly Regex SensorSerialNumberRegex = new Regex(SensorSerialNumberPattern);

        /// <summary>
        /// The pattern has no anchors; for example "123456-1234567-AA" matches, as do suffixes
        /// built from V, T, S or X.
        /// </summary>
        private static readonly string BatterySerialNumberPattern = @"[0-9]{6}-[0-9]{7}-((AA)|[V]|[T]|[S]|[X]){1,2}-?[A-Z0-9]?";
        public static readonly Regex BatterySerialNumberRegex = new Regex(BatterySerialNumberPattern);

        public static class Models
        {
            public const string E5 = "E5";
            public const string E4 = "E4";

            public const string WSN401 = "401";
            public const string WSN413 = "413";
            public const string WSN414 = "414";
            public const string WSN415 = "415";

            public const string BogieIQ = "BogieIQ";
            public const string B3 = "B3";
            public const string B4 = "B4";
            public const string BIQ = "BIQ";
            public const string FAKE_BIQ = "FAKE_BIQ";

            public const string WagonIQ = "WagonIQ";
            public const string W3 = "W3";
            public const string WIQ = "WIQ";

            /// <summary>
            /// Only E5 counts as a device here, not E4.
            /// </summary>
            public static bool IsDevice(string model) => model == E5;

            public static bool IsResettable(string model) => model == E5 || model == E4 || model == BogieIQ || model == WagonIQ;
            
            public static bool IsE4(string model) => model == E4;

            public static bool IsE5(string model) => model == E5;

            /// <summary>
            /// Unlike the other checks, this one ignores case, so "biq" or "b3" also match; it
            /// calls ToUpper on model, so model must not be null.
            /// </summary>
            public static bool IsBogieIQ(string model) { return (model.ToUpper().Equals(BogieIQ.ToUpper()) || model.ToUpper().Equals(B3.ToUpper()) || model.ToUpper().Equals(B4.ToUpper()) || model.ToUpper().Equals(BIQ.ToUpper()) || model.ToUpper().Equals(FAKE_BIQ.ToUpper())); }


            public static bool IsWagonIQ(string model) { return (model == WagonIQ || model == W3); }

            /// <summary>
            /// Get the Messaging Version for the device.
            /// Version 1 : E4, E5
            /// Version 2 : BogieIQ, WagonIQ
            /// </summary>
            public static int GetMessagingVersion(string model)
            {
                // Example: "B4" and "W3" give 2, and "E5" gives 1, as does any model not
                // recognised.
                return IsBogieIQ(model) || IsWagonIQ(model) ? 2 : 1;
            }

            /// <summary>
            /// Sensor models are the bare three-digit codes that TryParseSensorModel captures, not
            /// full serial numbers.
            /// </summary>
            public static bool IsSensor(string model) => model == WSN401 || model ==  WSN413 || model ==  WSN414 || model ==  WSN415;
        }

        /// <summary>
        /// Given a serial number, return the sensor model.
        /// </summary>
        public static bool TryParseSensorModel(string serialNumber, out string model)
        {
            // Example: " W413AB123456 " yields model "413" and returns true; null, empty or
            // non-matching input leaves model null and returns false.
            model = null;
            if (String.IsNullOrEmpty(serialNumber)) return false;

            var match = SensorSerialNumberRegex.Match(serialNumber);

            if (!match.Success || !match.Groups.Any<Group>(x => x.Name == "model")) return false;

            model = match.Groups["model"].Value;

            return true;
        }

        public string SerialNumber { get; set; }
        public string BoardNumber { get; set; }
        public string Model { get; set; }
        public DeviceIdentifier DeviceIdentifier { get; set; }
    }
}
