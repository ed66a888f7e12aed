using System.Runtime.InteropServices;

namespace Pelvario.DeviceInstaller.Core.NFC
{
    /// <summary>
    /// Head of the unit's NDEF file, as its firmware writes it. Layout (decided here, 34 bytes):
    /// the NDEF length (2 bytes, the field GetNDefLength reads and the writes clear and restore),
    /// then the unit's serial number as ASCII, zero-padded to 32 bytes.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1, CharSet = CharSet.Ansi)]
    public struct SystemInfo
    {
        public ushort NDefLength;

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 32)]
        public string SerialNumber;
    }
}
