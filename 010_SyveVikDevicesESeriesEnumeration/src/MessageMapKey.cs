using SyveVik.Devices.Utility.Enumerations;
using System.Runtime.Serialization;

namespace SyveVik.Devices.ESeries.Enumerations.Default
{
    /// <summary>
    /// Key of a map entry, two bytes on the wire. Codes: 1 upwards in the order below, the sensor
    /// readings (<see cref="Phenomenon"/>) from 100. Names are also the JSON property names of
    /// readings.
    /// </summary>
    [DataContract]
    [KnownType(typeof(Enumeration))]
    public class MessageMapKey : Enumeration
    {
        /// <summary>
        /// Error
        /// </summary>
        public static readonly MessageMapKey Error = new MessageMapKey("Error", "MAP_KEY_ERROR", 1);

        /// <summary>
        /// Index
        /// </summary>
        public static readonly MessageMapKey Index = new MessageMapKey("Index", "MAP_KEY_INDEX", 2);

        /// <summary>
        /// Version
        /// </summary>
        public static readonly MessageMapKey Version = new MessageMapKey("Version", "MAP_KEY_VERSION", 3);

        /// <summary>
        /// Activate
        /// </summary>
        public static readonly MessageMapKey Activate = new MessageMapKey("Activate", "MAP_KEY_ACTIVATE", 4);

        /// <summary>
        /// Deactivate
        /// </summary>
        public static readonly MessageMapKey Deactivate = new MessageMapKey("Deactivate", "MAP_KEY_DEACTIVATE", 5);

        /// <summary>
        /// Clear
        /// </summary>
        public static readonly MessageMapKey Clear = new MessageMapKey("Clear", "MAP_KEY_CLEAR", 6);

        /// <summary>
        /// Component
        /// </summary>
        public static readonly MessageMapKey Component = new MessageMapKey("Component", "MAP_KEY_COMPONENT", 7);

        /// <summary>
        /// Instance
        /// </summary>
        public static readonly MessageMapKey Instance = new MessageMapKey("Instance", "MAP_KEY_INSTANCE", 8);

        /// <summary>
        /// LocationPrefix
        /// </summary>
        public static readonly MessageMapKey LocationPrefix = new MessageMapKey("LocationPrefix", "MAP_KEY_LOCATION_PREFIX", 9);

        /// <summary>
        /// LocationNumber
        /// </summary>
        public static readonly MessageMapKey LocationNumber = new MessageMapKey("LocationNumber", "MAP_KEY_LOCATION_NUMBER", 10);

        /// <summary>
        /// RequestData
        /// </summary>
        public static readonly MessageMapKey RequestData = new MessageMapKey("RequestData", "MAP_KEY_REQUEST_DATA", 11);

        /// <summary>
        /// SystemReset
        /// </summary>
        public static readonly MessageMapKey SystemReset = new MessageMapKey("SystemReset", "MAP_KEY_SYSTEM_RESET", 12);

        /// <summary>
        /// SystemGetUnitInformation
        /// </summary>
        public static readonly MessageMapKey SystemGetUnitInformation = new MessageMapKey("SystemGetUnitInformation", "MAP_KEY_SYSTEM_GET_UNIT_INFORMATION", 13);

        /// <summary>
        /// SystemGetCellInformation
        /// </summary>
        public static readonly MessageMapKey SystemGetCellInformation = new MessageMapKey("SystemGetCellInformation", "MAP_KEY_SYSTEM_GET_CELL_INFORMATION", 14);

        /// <summary>
        /// SystemProvisioningDetails
        /// </summary>
        public static readonly MessageMapKey SystemProvisioningDetails = new MessageMapKey("SystemProvisioningDetails", "MAP_KEY_SYSTEM_PROVISIONING_DETAILS", 15);

        /// <summary>
        /// Imei
        /// </summary>
        public static readonly MessageMapKey Imei = new MessageMapKey("Imei", "MAP_KEY_IMEI", 16);

        /// <summary>
        /// Imsi
        /// </summary>
        public static readonly MessageMapKey Imsi = new MessageMapKey("Imsi", "MAP_KEY_IMSI", 17);

        /// <summary>
        /// Ccid
        /// </summary>
        public static readonly MessageMapKey Ccid = new MessageMapKey("Ccid", "MAP_KEY_CCID", 18);

        /// <summary>
        /// CallFailure
        /// </summary>
        public static readonly MessageMapKey CallFailure = new MessageMapKey("CallFailure", "MAP_KEY_CALL_FAILURE", 19);

        /// <summary>
        /// AsciiFileList
        /// </summary>
        public static readonly MessageMapKey AsciiFileList = new MessageMapKey("AsciiFileList", "MAP_KEY_ASCII_FILE_LIST", 20);

        /// <summary>
        /// FileList
        /// </summary>
        public static readonly MessageMapKey FileList = new MessageMapKey("FileList", "MAP_KEY_FILE_LIST", 21);

        /// <summary>
        /// FileStatus
        /// </summary>
        public static readonly MessageMapKey FileStatus = new MessageMapKey("FileStatus", "MAP_KEY_FILE_STATUS", 22);

        /// <summary>
        /// ManagerNetworkId
        /// </summary>
        public static readonly MessageMapKey ManagerNetworkId = new MessageMapKey("ManagerNetworkId", "MAP_KEY_MANAGER_NETWORK_ID", 23);

        /// <summary>
        /// ManagerJoinKey
        /// </summary>
        public static readonly MessageMapKey ManagerJoinKey = new MessageMapKey("ManagerJoinKey", "MAP_KEY_MANAGER_JOIN_KEY", 24);

        /// <summary>
        /// MoteNetworkId
        /// </summary>
        public static readonly MessageMapKey MoteNetworkId = new MessageMapKey("MoteNetworkId", "MAP_KEY_MOTE_NETWORK_ID", 25);

        /// <summary>
        /// MoteJoinKey
        /// </summary>
        public static readonly MessageMapKey MoteJoinKey = new MessageMapKey("MoteJoinKey", "MAP_KEY_MOTE_JOIN_KEY", 26);

        /// <summary>
        /// MeshNetworkFormingMode
        /// </summary>
        public static readonly MessageMapKey MeshNetworkFormingMode = new MessageMapKey("MeshNetworkFormingMode", "MAP_KEY_MESH_NETWORK_FORMING_MODE", 27);

        /// <summary>
        /// NodeMacAddress
        /// </summary>
        public static readonly MessageMapKey NodeMacAddress = new MessageMapKey("NodeMacAddress", "MAP_KEY_NODE_MAC_ADDRESS", 28);

        /// <summary>
        /// AddAclEntry
        /// </summary>
        public static readonly MessageMapKey AddAclEntry = new MessageMapKey("AddAclEntry", "MAP_KEY_ADD_ACL_ENTRY", 29);

        /// <summary>
        /// DeleteAclEntry
        /// </summary>
        public static readonly MessageMapKey DeleteAclEntry = new MessageMapKey("DeleteAclEntry", "MAP_KEY_DELETE_ACL_ENTRY", 30);

        /// <summary>
        /// SmipAdvertising
        /// </summary>
        public static readonly MessageMapKey SmipAdvertising = new MessageMapKey("SmipAdvertising", "MAP_KEY_SMIP_ADVERTISING", 31);

        /// <summary>
        /// SmipGetMoteArray
        /// </summary>
        public static readonly MessageMapKey SmipGetMoteArray = new MessageMapKey("SmipGetMoteArray", "MAP_KEY_SMIP_GET_MOTE_ARRAY", 32);

        /// <summary>
        /// Getmoteinfo
        /// </summary>
        public static readonly MessageMapKey Getmoteinfo = new MessageMapKey("Getmoteinfo", "MAP_KEY_GETMOTEINFO", 33);

        /// <summary>
        /// GetmoteinfoMacaddress
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoMacaddress = new MessageMapKey("GetmoteinfoMacaddress", "MAP_KEY_GETMOTEINFO_MACADDRESS", 34);

        /// <summary>
        /// GetmoteinfoState
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoState = new MessageMapKey("GetmoteinfoState", "MAP_KEY_GETMOTEINFO_STATE", 35);

        /// <summary>
        /// GetmoteinfoNumnbrs
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoNumnbrs = new MessageMapKey("GetmoteinfoNumnbrs", "MAP_KEY_GETMOTEINFO_NUMNBRS", 36);

        /// <summary>
        /// GetmoteinfoNumgoodnbrs
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoNumgoodnbrs = new MessageMapKey("GetmoteinfoNumgoodnbrs", "MAP_KEY_GETMOTEINFO_NUMGOODNBRS", 37);

        /// <summary>
        /// GetmoteinfoRequestedbw
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoRequestedbw = new MessageMapKey("GetmoteinfoRequestedbw", "MAP_KEY_GETMOTEINFO_REQUESTEDBW", 38);

        /// <summary>
        /// GetmoteinfoTotalneededbw
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoTotalneededbw = new MessageMapKey("GetmoteinfoTotalneededbw", "MAP_KEY_GETMOTEINFO_TOTALNEEDEDBW", 39);

        /// <summary>
        /// GetmoteinfoAssignedbw
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoAssignedbw = new MessageMapKey("GetmoteinfoAssignedbw", "MAP_KEY_GETMOTEINFO_ASSIGNEDBW", 40);

        /// <summary>
        /// GetmoteinfoPacketsreceived
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoPacketsreceived = new MessageMapKey("GetmoteinfoPacketsreceived", "MAP_KEY_GETMOTEINFO_PACKETSRECEIVED", 41);

        /// <summary>
        /// GetmoteinfoPacketslost
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoPacketslost = new MessageMapKey("GetmoteinfoPacketslost", "MAP_KEY_GETMOTEINFO_PACKETSLOST", 42);

        /// <summary>
        /// GetmoteinfoAvglatency
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoAvglatency = new MessageMapKey("GetmoteinfoAvglatency", "MAP_KEY_GETMOTEINFO_AVGLATENCY", 43);

        /// <summary>
        /// GetmoteinfoStatetime
        /// </summary>
        public static readonly MessageMapKey GetmoteinfoStatetime = new MessageMapKey("GetmoteinfoStatetime", "MAP_KEY_GETMOTEINFO_STATETIME", 44);

        /// <summary>
        /// GnssFixLatlon
        /// </summary>
        public static readonly MessageMapKey GnssFixLatlon = new MessageMapKey("GnssFixLatlon", "MAP_KEY_GNSS_FIX_LATLON", 45);

        /// <summary>
        /// GnssFixTime
        /// </summary>
        public static readonly MessageMapKey GnssFixTime = new MessageMapKey("GnssFixTime", "MAP_KEY_GNSS_FIX_TIME", 46);

        /// <summary>
        /// GnssFixAltitude
        /// </summary>
        public static readonly MessageMapKey GnssFixAltitude = new MessageMapKey("GnssFixAltitude", "MAP_KEY_GNSS_FIX_ALTITUDE", 47);

        /// <summary>
        /// GnssFixHdop
        /// </summary>
        public static readonly MessageMapKey GnssFixHdop = new MessageMapKey("GnssFixHdop", "MAP_KEY_GNSS_FIX_HDOP", 48);

        /// <summary>
        /// GnssFixSatellites
        /// </summary>
        public static readonly MessageMapKey GnssFixSatellites = new MessageMapKey("GnssFixSatellites", "MAP_KEY_GNSS_FIX_SATELLITES", 49);

        /// <summary>
        /// GnssFixSpeedOverGround
        /// </summary>
        public static readonly MessageMapKey GnssFixSpeedOverGround = new MessageMapKey("GnssFixSpeedOverGround", "MAP_KEY_GNSS_FIX_SPEED_OVER_GROUND", 50);

        /// <summary>
        /// GnssDiagnosticTimeToFix
        /// </summary>
        public static readonly MessageMapKey GnssDiagnosticTimeToFix = new MessageMapKey("GnssDiagnosticTimeToFix", "MAP_KEY_GNSS_DIAGNOSTIC_TIME_TO_FIX", 51);

        /// <summary>
        /// UtcYear
        /// </summary>
        public static readonly MessageMapKey UtcYear = new MessageMapKey("UtcYear", "MAP_KEY_UTC_YEAR", 52);

        /// <summary>
        /// UtcMonth
        /// </summary>
        public static readonly MessageMapKey UtcMonth = new MessageMapKey("UtcMonth", "MAP_KEY_UTC_MONTH", 53);

        /// <summary>
        /// UtcDay
        /// </summary>
        public static readonly MessageMapKey UtcDay = new MessageMapKey("UtcDay", "MAP_KEY_UTC_DAY", 54);

        /// <summary>
        /// UtcHour
        /// </summary>
        public static readonly MessageMapKey UtcHour = new MessageMapKey("UtcHour", "MAP_KEY_UTC_HOUR", 55);

        /// <summary>
        /// UtcMinute
        /// </summary>
        public static readonly MessageMapKey UtcMinute = new MessageMapKey("UtcMinute", "MAP_KEY_UTC_MINUTE", 56);

        /// <summary>
        /// UtcSecond
        /// </summary>
        public static readonly MessageMapKey UtcSecond = new MessageMapKey("UtcSecond", "MAP_KEY_UTC_SECOND", 57);

        /// <summary>
        /// InThreshold
        /// </summary>
        public static readonly MessageMapKey InThreshold = new MessageMapKey("InThreshold", "MAP_KEY_IN_THRESHOLD", 58);

        #region Phenomena

        /// <summary>
        /// OpenClose
        /// </summary>
        public static readonly Phenomenon OpenClose = new Phenomenon("OpenClose", "MAP_KEY_OPEN_CLOSE", 100);

        /// <summary>
        /// LoadedUnloaded
        /// </summary>
        public static readonly Phenomenon LoadedUnloaded = new Phenomenon("LoadedUnloaded", "MAP_KEY_LOADED_UNLOADED", 101);

        /// <summary>
        /// MagnetPresent
        /// </summary>
        public static readonly Phenomenon MagnetPresent = new Phenomenon("MagnetPresent", "MAP_KEY_MAGNET_PRESENT", 102);

        /// <summary>
        /// TemperatureCelsius
        /// </summary>
        public static readonly Phenomenon TemperatureCelsius = new Phenomenon("TemperatureCelsius", "MAP_KEY_TEMPERATURE_CELSIUS", 103);

        /// <summary>
        /// InternalTemperatureCelsius
        /// </summary>
        public static readonly Phenomenon InternalTemperatureCelsius = new Phenomenon("InternalTemperatureCelsius", "MAP_KEY_INTERNAL_TEMPERATURE_CELSIUS", 104);

        /// <summary>
        /// Kilograms
        /// </summary>
        public static readonly Phenomenon Kilograms = new Phenomenon("Kilograms", "MAP_KEY_KILOGRAMS", 105);

        #endregion

        /// <summary>
        /// Creates a new instance of <see cref="MessageMapKey"/>
        /// </summary>
        public MessageMapKey(string name, string originalName, int id)
            : base(name, originalName, id)
        {
        }

        /// <summary>
        /// Creates a new instance of <see cref="MessageMapKey"/>
        /// </summary>
        public MessageMapKey()
        {
        }

        /// <summary>
        /// Keys of the readings a sensor reports (its phenomena)
        /// </summary>
        [DataContract]
        public class Phenomenon : MessageMapKey
        {
            /// <summary>
            /// Creates a new instance of <see cref="Phenomenon"/>
            /// </summary>
            public Phenomenon(string name, string originalName, int id)
                : base(name, originalName, id)
            {
            }

            /// <summary>
            /// Creates a new instance of <see cref="Phenomenon"/>
            /// </summary>
            public Phenomenon()
            {
            }
        }

        /// <summary>
        /// Caches the members of the type
        /// </summary>
        static MessageMapKey()
        {
            CacheTypeMembers<MessageMapKey>(null);
        }
    }
}
