/*
 * Numbers the message transports as single bytes for data contract serialization. A Description
 * attribute gives each value a readable label that reflection-based tools can show.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace SyveVik.Devices.TSeries {
    [DataContract]
    public enum TSeriesDeviceTransport : byte {
        /// <summary>
        /// Zero is the enum's default value, so a transport that has not been set reads as internal
        /// routing.
        /// </summary>
        [EnumMember, Description("Specify internal routing")]
        INTERNAL_TRANS = 0,
        [EnumMember, Description("User Port transport")]
        SERIAL_TRANS = 1,
        /// <summary>
        /// The three cellular send values rise with acknowledgment strength: 2 is none, 3 is a
        /// single attempt and 4 is full.
        /// </summary>
        [EnumMember, Description("Cellular Transmit Transport - No Acknowledgment")]
        CELL_SEND_NOACK_TRANS = 2,
        [EnumMember, Description("Cellular Transmit Transport - Single Attempt Acknowledgment")]
        CELL_SEND_ACK_TRANS = 3,
        [EnumMember, Description("Cellular Transmit Transport - Full Acknowledgment")]
        CELL_SEND_ACK_HIGH_TRANS = 4,
        /// <summary>
        /// The receive values run the other way: 5 is full acknowledgment and 6 is none.
        /// </summary>
        [EnumMember, Description("Cellular Receive Transport - Full Acknowledgment")]
        CELL_RECEIVE_ACK_TRANS = 5,
        [EnumMember, Description("Cellular Receive Transport - No Acknowledgment")]
        CELL_RECEIVE_NOACK_TRANS = 6,
        [EnumMember, Description("Local Wireless Sensor Network Manager")]
        ULPM_TRANS = 7,
        [EnumMember, Description("Satellite Transport")]
        SKYWAVE_TRANS = 8,
        [EnumMember, Description("Bluetooth Transport")]
        BLUETOOTH_TRANS = 9,
        [EnumMember, Description("Gateway Mesh Network Transport")]
        IPM_TRANS = 10,
        [EnumMember, Description("Near Field Communications Transport")]
        NFC_TRANS = 11
    }
}
