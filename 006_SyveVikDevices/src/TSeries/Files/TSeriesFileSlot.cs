/*
 * Names the device's numbered file storage slots, each a single byte, for data contract
 * serialization. An AccessibleSlot attribute on a member links that slot to a TSeriesFileType, and
 * members without the attribute carry no such link.
 */
using System.Runtime.Serialization;
using SyveVik.Devices.Attributes;

namespace SyveVik.Devices.TSeries.Files {
    /// <summary>
    /// The byte base type keeps every slot number within 0x00 to 0xFF, and the values 0x0a and 0x0b
    /// are not assigned to any slot.
    /// </summary>
    [DataContract]
    public enum TSeriesFileSlot : byte {
        [EnumMember, AccessibleSlot(TSeriesFileType.FirmwareImage)]
        SafeModeImage = 0x00,
        [EnumMember, AccessibleSlot(TSeriesFileType.FirmwareImage)]
        AppImage1 = 0x01,
        [EnumMember, AccessibleSlot(TSeriesFileType.FirmwareImage)]
        AppImage2 = 0x02,
        [EnumMember, AccessibleSlot(TSeriesFileType.FirmwareImage)]
        AppImage3 = 0x03,
        [EnumMember, AccessibleSlot(TSeriesFileType.GPSPatchFile)]
        SirfPatch = 0x04,
        /// <summary>
        /// Slots 0x05 to 0x09 and ImpactData carry EnumMember but no AccessibleSlot, so they map to
        /// no file type.
        /// </summary>
        [EnumMember]
        ExtantImage = 0x05,
        [EnumMember]
        MsgBuilderData = 0x06,
        [EnumMember]
        AccessoryCfg = 0x07,
        [EnumMember]
        EventEngineData = 0x08,
        [EnumMember]
        LBSData = 0x09,
        [EnumMember, AccessibleSlot(TSeriesFileType.AccessoryCfgFile)]
        AccessoryCfgExt1 = 0x0c,
        [EnumMember, AccessibleSlot(TSeriesFileType.AccessoryCfgFile)]
        AccessoryCfgExt2 = 0x0d,
        [EnumMember, AccessibleSlot(TSeriesFileType.EventEngineDataFile)]
        EventEngineDataExt1 = 0x0e,
        [EnumMember, AccessibleSlot(TSeriesFileType.EventEngineDataFile)]
        EventEngineDataExt2 = 0x0f,
        [EnumMember, AccessibleSlot(TSeriesFileType.LBSDataFile)]
        LBSSmallDataExt1 = 0x10,
        [EnumMember, AccessibleSlot(TSeriesFileType.LBSDataFile)]
        LBSSmallDataExt2 = 0x11,
        [EnumMember, AccessibleSlot(TSeriesFileType.AccessoryCfgFile)]
        WSNCfgExt1 = 0x12,
        [EnumMember, AccessibleSlot(TSeriesFileType.LBSDataFile)]
        LbsLargeDataExt2 = 0x13,
        [EnumMember]
        ImpactData = 0x14,
        [EnumMember, AccessibleSlot(TSeriesFileType.AccessoryCfgFile)]
        WsnConfig = 0x15,
        /// <summary>
        /// EBootImageInternal lacks EnumMember, so it is not part of the data contract and the data
        /// contract serializer cannot write it.
        /// </summary>
        EBootImageInternal = 0x16
    }
}
