/*
 * Byte-coded file kinds for data contract serialization; TSeriesFileSlot links slots to them
 * through AccessibleSlot, though no slot names MsgBuilderDataFile or UnknownFile.
 */
using System.Runtime.Serialization;

namespace SyveVik.Devices.TSeries.Files {
    [DataContract]
    public enum TSeriesFileType : byte {
        [EnumMember]
        FirmwareImage = 0,
        [EnumMember]
        GPSPatchFile = 1,
        [EnumMember]
        MsgBuilderDataFile = 2,
        [EnumMember]
        AccessoryCfgFile = 3,
        [EnumMember]
        EventEngineDataFile = 4,
        [EnumMember]
        LBSDataFile = 5,
        [EnumMember]
        UnknownFile = 6
    }
}
