/*
 * Byte sizes of the packet fields, plus a marker value for the message-length field. All are
 * public static fields rather than constants, so any code can change them at runtime.
 */
namespace SyveVik.Devices.TSeries
{

    public static class TSeriesGlobal
    {
        #region Public Fields

        public static int PacketMaxSize = 533;
        public static int PacketHeaderSize = 12;
        public static int PacketMinimumSize = 17;
        public static int ImeiParameterSize = 6;
        public static int PacketIdParameterSize = 2;
        public static int MsgLengthParameterSize = 2;
        public static int TransportParameterSize = 1;
        public static int DestinationParameterSize = 1;
        public static int SourceParameterSize = 1;
        public static int CrcParameterSize = 2;
        /// <summary>
        /// 0xFFFF is the largest value that fits in the 2-byte message-length field.
        /// </summary>
        public static int NullMsgLengthKey = 0xFFFF;

        #endregion Public Fields
    }
}
