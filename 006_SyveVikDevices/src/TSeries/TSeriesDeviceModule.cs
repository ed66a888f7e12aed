/*
 * Names each module of a T-series device with a byte value. Every member is marked for
 * data-contract serialization. Most of the named modules also carry a human-readable Description
 * and a ValidForDeviceModel attribute, which lists terminal models combined with bitwise OR. The
 * Icon Nodes members carry neither of those two attributes, and neither do MOD_ACKLOW or the
 * Unknown region. Every value is set explicitly, so the regions group members only by where they
 * are declared; for example, MOD_RADIO = 1 sits after 41. The named modules use 0 to 43, a
 * broadcast node uses 95, wireless nodes use 96 to 127 and wireless sensors use 128 to 255. The
 * enum holds no logic, so any code that wants the attributes has to read them through reflection
 * on the member fields.
 */
using System.ComponentModel;
using System.Runtime.Serialization;
using SyveVik.Devices.Attributes;

namespace SyveVik.Devices.TSeries
{
    /// <summary>
    /// DataContractSerializer writes each member by its name, because EnumMember is given here
    /// without a Value. Renaming a member therefore changes the serialized text while its byte
    /// stays the same, and renumbering changes only what a cast to byte yields. The underlying type
    /// is byte, so the values must stay within 0 to 255. A received byte with no member, such as
    /// 17, 29 or anything from 44 to 94, still casts to this type without error, but Enum.IsDefined
    /// returns false for it and ToString prints the bare number.
    /// </summary>
    [DataContract]
    public enum TSeriesDeviceModule : byte
    {
        #region Edge T4+

        /// <summary>
        /// System Information including system time, watchdog
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("System Information including system time, watchdog")]
        MOD_SYSTEM = 0,

        /// <summary>
        /// Event Handler management, including sensor events, timers
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Event Handler management, including sensor events, timers")]
        MOD_EVENT = 2,

        /// <summary>
        /// Controlling and managing messages thru GPRS Modem
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Controlling and managing messages thru GPRS Modem")]
        MOD_CELL = 3,

        /// <summary>
        /// Managing Navigation parameters from GPS chip
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Managing Navigation parameters from GPS chip")]
        MOD_GPS = 5,

        /// <summary>
        /// Managing Impact from Accelerometer
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Managing Impact from Accelerometer")]
        MOD_IMPACT = 7,

        /// <summary>
        /// Manage LBS/Geofence settings and file
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Manage LBS/Geofence settings and file")]
        MOD_LBS = 10,

        /// <summary>
        /// Accelerometer Condition Monitoring
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Accelerometer Condition Monitoring")]
        MOD_ACM = 13,

        /// <summary>
        /// Managing Firmware images in onboard and in external flash
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Managing Firmware images in onboard and in external flash")]
        MOD_FOTA = 14,

        /// <summary>
        /// Manage message construction and configuration file
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Manage message construction and configuration file")]
        MOD_MESSAGE = 16,

        /// <summary>
        /// Accelerometer Module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Accelerometer Module")]
        MOD_ACCEL = 18,

        /// <summary>
        /// Tilt detect Module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Tilt detect Module")]
        MOD_TILT = 19,

        /// <summary>
        /// ADXL345 Hardware Module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("ADXL345 Hardware Module")]
        MOD_ADXL345 = 20,

        /// <summary>
        /// Modem Module that controls/coordinated cell and sat modems
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Modem Module that controls/coordinated cell and sat modems")]
        MOD_MODEM = 21,

        /// <summary>
        /// module used to acknowledging message from the high ack buffer
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("module used to acknowledging message from the high ack buffer")]
        MOD_ACKHIGH = 22,

        /// <summary>
        /// module used to acknowledging message from the low ack buffer
        /// </summary>
        [EnumMember]
        [Description("module used to acknowledging message from the low ack buffer")]
        MOD_ACKLOW = 23,

        /// <summary>
        /// Reed Switch
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Reed Switch")]
        MOD_REED_SWITCH = 24,

        /// <summary>
        /// Motion sensor
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Motion sensor")]
        MOD_MOTION = 25,

        /// <summary>
        /// Battery capacitor voltage sensor
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Battery capacitor voltage sensor")]
        MOD_BATTERY_CAP = 26,

        /// <summary>
        /// timer module that feeds the event engine
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("timer module that feeds the event engine")]
        MOD_TIMER = 31,

        /// <summary>
        /// hardware for 2.4GHz radio
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("hardware for 2.4GHz radio")]
        MOD_LM2610 = 32,

        /// <summary>
        /// Event engine counters
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Event engine counters")]
        MOD_COUNTER = 34,

        /// <summary>
        /// Temperature sensor
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Temperature sensor")]
        MOD_TEMP_SENSOR = 35,

        /// <summary>
        /// Error Module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Error Module")]
        MOD_ERROR = 36,

        /// <summary>
        /// Bluetooth Module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Bluetooth Module")]
        MOD_BLUETOOTH = 38,

        /// <summary>
        /// Hardware module for bluetooth connection
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Hardware module for bluetooth connection")]
        MOD_OBS411 = 39,

        /// <summary>
        /// Onboard Weighing System module
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Onboard Weighing System module")]
        MOD_OWS = 41,

        #endregion Edge T4+

        #region Edge T5/T6+

        /// <summary>
        /// Requests to/from manager, including reset, network stats
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6 | IonxTerminalModel.EdgeT7)]
        [EnumMember]
        [Description("Requests to/from manager, including reset, network stats")]
        MOD_RADIO = 1,

        #endregion Edge T5/T6+

        #region Edge T6+

        /// <summary>
        /// Network Sensor management & configuration
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Network Sensor management & configuration")]
        MOD_NET_SENSORS = 8,

        /// <summary>
        /// Human/Machine Interface
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Human/Machine Interface")]
        MOD_HMI = 9,

        /// <summary>
        /// Monitor Bearing Condition
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Monitor Bearing Condition")]
        MOD_BCM = 12,

        /// <summary>
        /// T6 Gateway
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("T6 Gateway")]
        MOD_IPM = 42,

        /// <summary>
        /// Ip Radio Interface
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Ip Radio Interface")]
        MOD_IPRADIO = 43,

        /// <summary>
        /// Broadcast Node
        /// </summary>
        [ValidForDeviceModel(IonxTerminalModel.EdgeT4 | IonxTerminalModel.EdgeT5 | IonxTerminalModel.EdgeT6)]
        [EnumMember]
        [Description("Broadcast Node")]
        MOD_NODE_ALIAS = 95,

        #endregion Edge T6+

        #region Unknown

        /// <summary>
        /// Managing Satellite communications
        /// </summary>
        [Description("Managing the Geostationary Satellite")]
        [EnumMember]
        MOD_SAT = 4,

        /// <summary>
        /// Managing NFC Device
        /// </summary>
        [Description("Managing NFC Device")]
        [EnumMember]
        MOD_NFC = 6,

        /// <summary>
        /// Logging sensor, time series information
        /// </summary>
        [Description("Logging sensor, time series information")]
        [EnumMember]
        MOD_LOGGING = 11,

        /// <summary>
        /// Extended IONX Message
        /// </summary>
        [Description("Extended IONX Message")]
        [EnumMember]
        MOD_EXTEND = 15,

        /// <summary>
        /// Sirf RX Messages
        /// </summary>
        [Description("Sirf RX Messages")]
        [EnumMember]
        MOD_SIRF_RX = 28,

        /// <summary>
        /// Accelerometer Driver within accelerometer task
        /// </summary>
        [Description("Accelerometer Driver within accelerometer task ")]
        [EnumMember]
        MOD_ACCEL_DRV = 30,

        /// <summary>
        /// Monitor distance traveled using Odometer
        /// </summary>
        [Description("Monitor distance traveled using Odometer")]
        [EnumMember]
        MOD_ODOMETER = 33,

        /// <summary>
        /// Hall Effect sensor
        /// </summary>
        [Description("Hall Effect sensor")]
        [EnumMember]
        MOD_HALL_EFFECT = 27,

        /// <summary>
        /// General Testing Module
        /// </summary>
        [Description("General Testing Module")]
        [EnumMember]
        MOD_TEST = 37,

        /// <summary>
        /// AUX serial port module
        /// </summary>
        [Description("AUX serial port module")]
        [EnumMember]
        MOD_AUX = 40,

        #endregion Unknown

        #region Icon Nodes

        /// <summary>
        /// The wireless node block starts at 96 with node 16, not node 0. Nodes 16 to 31 take 96 to
        /// 111, and nodes 0 to 15 follow at 112 to 127. The value for node n is 96 + (n XOR 16):
        /// node 20 gives 20 XOR 16 = 4, so 100, and node 0 gives 16, so 112. Adding the node number
        /// straight to 96 does not follow this order: for node 0 it gives 96, which is this member,
        /// node 16.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_16 = 96,
        [EnumMember]
        MOD_WIRELESS_NODE_17 = 97,
        [EnumMember]
        MOD_WIRELESS_NODE_18 = 98,
        [EnumMember]
        MOD_WIRELESS_NODE_19 = 99,
        [EnumMember]
        MOD_WIRELESS_NODE_20 = 100,
        [EnumMember]
        MOD_WIRELESS_NODE_21 = 101,
        [EnumMember]
        MOD_WIRELESS_NODE_22 = 102,
        /// <summary>
        /// Worked check within the first half: 103 - 96 = 7, and 7 XOR 16 = 23, which matches the
        /// member name. Equivalently, 23 - 16 = 7 above the block start.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_23 = 103,
        [EnumMember]
        MOD_WIRELESS_NODE_24 = 104,
        /// <summary>
        /// For the other direction, nodes 16 to 31 map to 80 + n and nodes 0 to 15 map to 112 + n.
        /// Node 25 therefore lands on 80 + 25 = 105, as declared here.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_25 = 105,
        [EnumMember]
        MOD_WIRELESS_NODE_26 = 106,
        [EnumMember]
        MOD_WIRELESS_NODE_27 = 107,
        [EnumMember]
        MOD_WIRELESS_NODE_28 = 108,
        [EnumMember]
        MOD_WIRELESS_NODE_29 = 109,
        [EnumMember]
        MOD_WIRELESS_NODE_30 = 110,
        /// <summary>
        /// 111 is 0x6F, the last value before the numbering wraps back to node 0. Every node value
        /// lies in 0x60 to 0x7F, so a top three bits of 011 mark a node and the low five bits hold
        /// the index with bit 4 inverted. Here 111 &amp; 0x1F = 15, and 15 XOR 16 = 31.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_31 = 111,
        /// <summary>
        /// Node 0 sits at 112 = 0x70, the midpoint of the node block rather than its start. Masking
        /// the value and inverting bit 4 recovers the index: 112 &amp; 0x1F = 16, and 16 XOR 16 =
        /// 0.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_0 = 112,
        [EnumMember]
        MOD_WIRELESS_NODE_1 = 113,
        [EnumMember]
        MOD_WIRELESS_NODE_2 = 114,
        [EnumMember]
        MOD_WIRELESS_NODE_3 = 115,
        [EnumMember]
        MOD_WIRELESS_NODE_4 = 116,
        [EnumMember]
        MOD_WIRELESS_NODE_5 = 117,
        [EnumMember]
        MOD_WIRELESS_NODE_6 = 118,
        [EnumMember]
        MOD_WIRELESS_NODE_7 = 119,
        /// <summary>
        /// A second-half example: 120 - 112 = 8, and the bit rule agrees, since 120 &amp; 0x1F = 24
        /// and 24 XOR 16 = 8.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_8 = 120,
        [EnumMember]
        MOD_WIRELESS_NODE_9 = 121,
        [EnumMember]
        MOD_WIRELESS_NODE_10 = 122,
        [EnumMember]
        MOD_WIRELESS_NODE_11 = 123,
        [EnumMember]
        MOD_WIRELESS_NODE_12 = 124,
        [EnumMember]
        MOD_WIRELESS_NODE_13 = 125,
        [EnumMember]
        MOD_WIRELESS_NODE_14 = 126,
        /// <summary>
        /// 127 closes the node block and is the highest value with bit 7 clear. The member after it
        /// begins the sensors, so the node and sensor ranges meet with no gap and no overlap.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_NODE_15 = 127,
        /// <summary>
        /// Wireless sensors run in plain order from 128. Sensor k has the value 128 + k for k from
        /// 0 to 127, so a set bit 7 marks a sensor and value &amp; 0x7F, which is the same as value
        /// - 128, gives k. Unlike the nodes, there is no rotation, and every byte from 128 to 255
        /// names exactly one sensor.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_0 = 128,
        [EnumMember]
        MOD_WIRELESS_SENSOR_1 = 129,
        [EnumMember]
        MOD_WIRELESS_SENSOR_2 = 130,
        [EnumMember]
        MOD_WIRELESS_SENSOR_3 = 131,
        [EnumMember]
        MOD_WIRELESS_SENSOR_4 = 132,
        [EnumMember]
        MOD_WIRELESS_SENSOR_5 = 133,
        [EnumMember]
        MOD_WIRELESS_SENSOR_6 = 134,
        [EnumMember]
        MOD_WIRELESS_SENSOR_7 = 135,
        [EnumMember]
        MOD_WIRELESS_SENSOR_8 = 136,
        [EnumMember]
        MOD_WIRELESS_SENSOR_9 = 137,
        [EnumMember]
        MOD_WIRELESS_SENSOR_10 = 138,
        [EnumMember]
        MOD_WIRELESS_SENSOR_11 = 139,
        [EnumMember]
        MOD_WIRELESS_SENSOR_12 = 140,
        [EnumMember]
        MOD_WIRELESS_SENSOR_13 = 141,
        [EnumMember]
        MOD_WIRELESS_SENSOR_14 = 142,
        [EnumMember]
        MOD_WIRELESS_SENSOR_15 = 143,
        /// <summary>
        /// 144 = 0x90, and 144 &amp; 0x7F = 16. The sensor index keeps all seven low bits
        /// unchanged, whereas a node value has bit 4 of its index inverted.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_16 = 144,
        [EnumMember]
        MOD_WIRELESS_SENSOR_17 = 145,
        [EnumMember]
        MOD_WIRELESS_SENSOR_18 = 146,
        [EnumMember]
        MOD_WIRELESS_SENSOR_19 = 147,
        [EnumMember]
        MOD_WIRELESS_SENSOR_20 = 148,
        [EnumMember]
        MOD_WIRELESS_SENSOR_21 = 149,
        [EnumMember]
        MOD_WIRELESS_SENSOR_22 = 150,
        [EnumMember]
        MOD_WIRELESS_SENSOR_23 = 151,
        [EnumMember]
        MOD_WIRELESS_SENSOR_24 = 152,
        [EnumMember]
        MOD_WIRELESS_SENSOR_25 = 153,
        [EnumMember]
        MOD_WIRELESS_SENSOR_26 = 154,
        [EnumMember]
        MOD_WIRELESS_SENSOR_27 = 155,
        [EnumMember]
        MOD_WIRELESS_SENSOR_28 = 156,
        [EnumMember]
        MOD_WIRELESS_SENSOR_29 = 157,
        [EnumMember]
        MOD_WIRELESS_SENSOR_30 = 158,
        [EnumMember]
        MOD_WIRELESS_SENSOR_31 = 159,
        /// <summary>
        /// Sensor 32 is 160 = 0xA0, and 160 - 128 = 32. Bit 5 of the index becomes bit 5 of the
        /// value.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_32 = 160,
        [EnumMember]
        MOD_WIRELESS_SENSOR_33 = 161,
        [EnumMember]
        MOD_WIRELESS_SENSOR_34 = 162,
        [EnumMember]
        MOD_WIRELESS_SENSOR_35 = 163,
        [EnumMember]
        MOD_WIRELESS_SENSOR_36 = 164,
        [EnumMember]
        MOD_WIRELESS_SENSOR_37 = 165,
        [EnumMember]
        MOD_WIRELESS_SENSOR_38 = 166,
        [EnumMember]
        MOD_WIRELESS_SENSOR_39 = 167,
        [EnumMember]
        MOD_WIRELESS_SENSOR_40 = 168,
        [EnumMember]
        MOD_WIRELESS_SENSOR_41 = 169,
        [EnumMember]
        MOD_WIRELESS_SENSOR_42 = 170,
        [EnumMember]
        MOD_WIRELESS_SENSOR_43 = 171,
        [EnumMember]
        MOD_WIRELESS_SENSOR_44 = 172,
        [EnumMember]
        MOD_WIRELESS_SENSOR_45 = 173,
        [EnumMember]
        MOD_WIRELESS_SENSOR_46 = 174,
        [EnumMember]
        MOD_WIRELESS_SENSOR_47 = 175,
        [EnumMember]
        MOD_WIRELESS_SENSOR_48 = 176,
        [EnumMember]
        MOD_WIRELESS_SENSOR_49 = 177,
        [EnumMember]
        MOD_WIRELESS_SENSOR_50 = 178,
        [EnumMember]
        MOD_WIRELESS_SENSOR_51 = 179,
        [EnumMember]
        MOD_WIRELESS_SENSOR_52 = 180,
        [EnumMember]
        MOD_WIRELESS_SENSOR_53 = 181,
        [EnumMember]
        MOD_WIRELESS_SENSOR_54 = 182,
        [EnumMember]
        MOD_WIRELESS_SENSOR_55 = 183,
        [EnumMember]
        MOD_WIRELESS_SENSOR_56 = 184,
        [EnumMember]
        MOD_WIRELESS_SENSOR_57 = 185,
        [EnumMember]
        MOD_WIRELESS_SENSOR_58 = 186,
        [EnumMember]
        MOD_WIRELESS_SENSOR_59 = 187,
        [EnumMember]
        MOD_WIRELESS_SENSOR_60 = 188,
        [EnumMember]
        MOD_WIRELESS_SENSOR_61 = 189,
        [EnumMember]
        MOD_WIRELESS_SENSOR_62 = 190,
        [EnumMember]
        MOD_WIRELESS_SENSOR_63 = 191,
        /// <summary>
        /// The midpoint of the sensors is 192 = 0xC0, with bits 7 and 6 set, and 192 &amp; 0x7F =
        /// 64. Sensors 64 to 127 all have bit 6 set.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_64 = 192,
        [EnumMember]
        MOD_WIRELESS_SENSOR_65 = 193,
        [EnumMember]
        MOD_WIRELESS_SENSOR_66 = 194,
        [EnumMember]
        MOD_WIRELESS_SENSOR_67 = 195,
        [EnumMember]
        MOD_WIRELESS_SENSOR_68 = 196,
        [EnumMember]
        MOD_WIRELESS_SENSOR_69 = 197,
        [EnumMember]
        MOD_WIRELESS_SENSOR_70 = 198,
        [EnumMember]
        MOD_WIRELESS_SENSOR_71 = 199,
        [EnumMember]
        MOD_WIRELESS_SENSOR_72 = 200,
        [EnumMember]
        MOD_WIRELESS_SENSOR_73 = 201,
        [EnumMember]
        MOD_WIRELESS_SENSOR_74 = 202,
        [EnumMember]
        MOD_WIRELESS_SENSOR_75 = 203,
        [EnumMember]
        MOD_WIRELESS_SENSOR_76 = 204,
        [EnumMember]
        MOD_WIRELESS_SENSOR_77 = 205,
        [EnumMember]
        MOD_WIRELESS_SENSOR_78 = 206,
        [EnumMember]
        MOD_WIRELESS_SENSOR_79 = 207,
        [EnumMember]
        MOD_WIRELESS_SENSOR_80 = 208,
        [EnumMember]
        MOD_WIRELESS_SENSOR_81 = 209,
        [EnumMember]
        MOD_WIRELESS_SENSOR_82 = 210,
        [EnumMember]
        MOD_WIRELESS_SENSOR_83 = 211,
        [EnumMember]
        MOD_WIRELESS_SENSOR_84 = 212,
        [EnumMember]
        MOD_WIRELESS_SENSOR_85 = 213,
        [EnumMember]
        MOD_WIRELESS_SENSOR_86 = 214,
        [EnumMember]
        MOD_WIRELESS_SENSOR_87 = 215,
        [EnumMember]
        MOD_WIRELESS_SENSOR_88 = 216,
        [EnumMember]
        MOD_WIRELESS_SENSOR_89 = 217,
        [EnumMember]
        MOD_WIRELESS_SENSOR_90 = 218,
        [EnumMember]
        MOD_WIRELESS_SENSOR_91 = 219,
        [EnumMember]
        MOD_WIRELESS_SENSOR_92 = 220,
        [EnumMember]
        MOD_WIRELESS_SENSOR_93 = 221,
        [EnumMember]
        MOD_WIRELESS_SENSOR_94 = 222,
        [EnumMember]
        MOD_WIRELESS_SENSOR_95 = 223,
        /// <summary>
        /// 224 = 0xE0 gives 224 - 128 = 96, three quarters through the sensor range. From here on,
        /// the top three bits of the value are all set.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_96 = 224,
        [EnumMember]
        MOD_WIRELESS_SENSOR_97 = 225,
        [EnumMember]
        MOD_WIRELESS_SENSOR_98 = 226,
        [EnumMember]
        MOD_WIRELESS_SENSOR_99 = 227,
        [EnumMember]
        MOD_WIRELESS_SENSOR_100 = 228,
        [EnumMember]
        MOD_WIRELESS_SENSOR_101 = 229,
        [EnumMember]
        MOD_WIRELESS_SENSOR_102 = 230,
        [EnumMember]
        MOD_WIRELESS_SENSOR_103 = 231,
        [EnumMember]
        MOD_WIRELESS_SENSOR_104 = 232,
        [EnumMember]
        MOD_WIRELESS_SENSOR_105 = 233,
        [EnumMember]
        MOD_WIRELESS_SENSOR_106 = 234,
        [EnumMember]
        MOD_WIRELESS_SENSOR_107 = 235,
        [EnumMember]
        MOD_WIRELESS_SENSOR_108 = 236,
        [EnumMember]
        MOD_WIRELESS_SENSOR_109 = 237,
        [EnumMember]
        MOD_WIRELESS_SENSOR_110 = 238,
        [EnumMember]
        MOD_WIRELESS_SENSOR_111 = 239,
        /// <summary>
        /// 240 = 0xF0, and 240 &amp; 0x7F = 112. The same index number names node 112 in no case,
        /// because node indexes stop at 31, so a sensor index and a node index are never
        /// interchangeable.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_112 = 240,
        [EnumMember]
        MOD_WIRELESS_SENSOR_113 = 241,
        [EnumMember]
        MOD_WIRELESS_SENSOR_114 = 242,
        [EnumMember]
        MOD_WIRELESS_SENSOR_115 = 243,
        [EnumMember]
        MOD_WIRELESS_SENSOR_116 = 244,
        [EnumMember]
        MOD_WIRELESS_SENSOR_117 = 245,
        [EnumMember]
        MOD_WIRELESS_SENSOR_118 = 246,
        [EnumMember]
        MOD_WIRELESS_SENSOR_119 = 247,
        [EnumMember]
        MOD_WIRELESS_SENSOR_120 = 248,
        [EnumMember]
        MOD_WIRELESS_SENSOR_121 = 249,
        [EnumMember]
        MOD_WIRELESS_SENSOR_122 = 250,
        [EnumMember]
        MOD_WIRELESS_SENSOR_123 = 251,
        [EnumMember]
        MOD_WIRELESS_SENSOR_124 = 252,
        [EnumMember]
        MOD_WIRELESS_SENSOR_125 = 253,
        [EnumMember]
        MOD_WIRELESS_SENSOR_126 = 254,
        /// <summary>
        /// 255 is byte.MaxValue, so this member ends the enum's range. Incrementing a byte that
        /// holds 255 wraps to 0, which is MOD_SYSTEM, in an unchecked context, and throws
        /// OverflowException in a checked one. Any loop that walks the sensor values by byte
        /// therefore needs a bound other than value &lt;= 255, which a byte always satisfies.
        /// </summary>
        [EnumMember]
        MOD_WIRELESS_SENSOR_127 = 255,

        #endregion Icon Nodes
    }
}
