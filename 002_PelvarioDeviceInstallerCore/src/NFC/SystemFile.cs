using System.Runtime.InteropServices;

namespace Pelvario.DeviceInstaller.Core.NFC
{
    /// <summary>
    /// The NFC type-4 tag's system file (file id E101), 18 bytes: its length, I2C protection,
    /// I2C watchdog, GPO, a reserved byte, RF enable, NDEF file number, the 7-byte tag UID, memory
    /// size and product code. Multi-byte fields are read in the order the code's Extensions
    /// default to (little-endian).
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct SystemFile
    {
        public ushort Length;
        public byte I2CProtect;
        public byte I2CWatchdog;
        public byte Gpo;
        public byte Reserved;
        public byte RfEnable;
        public byte NDefFileNumber;

        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 7)]
        public byte[] UID;

        public ushort MemorySize;
        public byte ProductCode;
    }
}
