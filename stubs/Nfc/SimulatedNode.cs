// State of one simulated unit (E4, E5, BogieIQ, WagonIQ) or wireless sensor (401, 413, 414, 415),
// as read from the data file (units.json) and changed by the commands it is sent.
using System.Collections.Generic;
using Pelvario.DeviceInstaller.Core.Models;
using Pelvario.DeviceInstaller.Core.NFC.Models;

namespace Nfc.Stub
{
    public class SimulatedNode
    {
        public string SerialNumber { get; set; }
        public string Model { get; set; }
        public string BoardNumber { get; set; }
        public string Firmware { get; set; }

        /// <summary>
        /// The NFC tag's 7-byte UID, as hex.
        /// </summary>
        public string TagUid { get; set; }

        public DeviceIdentifier DeviceIdentifier { get; set; } = new DeviceIdentifier();

        /// <summary>
        /// False for a unit whose tag works but whose firmware never answers (e.g. a flat
        /// battery): every request then times out.
        /// </summary>
        public bool Answers { get; set; } = true;

        public bool NfcDeactivated { get; set; }
        public bool ProximityDeactivated { get; set; }
        public bool MagnetPresent { get; set; }

        /// <summary>
        /// The manager network (units) or the mote network (sensors) the node is set to.
        /// </summary>
        public ushort NetworkId { get; set; }

        /// <summary>
        /// The network join key, as hex.
        /// </summary>
        public string JoinKey { get; set; }

        // Units
        public List<string> Acl { get; set; } = new List<string>();
        public List<DeviceIdentifier> Participants { get; set; } = new List<DeviceIdentifier>();
        public bool NetworkFormingMode { get; set; }
        public string Imei { get; set; }
        public string Ccid { get; set; }
        public string Imsi { get; set; }
        public string Apn { get; set; }
        public string PrimaryDns { get; set; }
        public string SecondaryDns { get; set; }

        /// <summary>
        /// Null when the call-in works; otherwise what the modem reports (e.g. "call in error").
        /// </summary>
        public string CallInFailure { get; set; }

        /// <summary>
        /// Null when the unit gets no GNSS fix.
        /// </summary>
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public int SecondsToFix { get; set; }
        public List<SimulatedFile> Files { get; set; } = new List<SimulatedFile>();

        // Sensors
        /// <summary>
        /// The sensor's 8-byte MAC address, as hex.
        /// </summary>
        public string MacAddress { get; set; }
        public bool? OpenClose { get; set; }
        public bool? LoadedUnloaded { get; set; }
        public float? TemperatureCelsius { get; set; }
        public float? InternalTemperatureCelsius { get; set; }
        public float? Kilograms { get; set; }

        public bool IsSensor => UnitInfo.Models.IsSensor(Model);
    }

    public class SimulatedFile
    {
        public string Name { get; set; }
        public bool Active { get; set; }
    }
}
