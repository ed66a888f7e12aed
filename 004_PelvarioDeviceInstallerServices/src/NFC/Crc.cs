namespace Pelvario.DeviceInstaller.Services.NFC
{
    // C# program to find crc32 checksum of a byte buffer
    // for reflected polynomial 0xedb88320 (i.e, 0x04c11db7)
    public class Crc
    {
        static uint[] tinf_crc32tab = {
        0x00000000, 0x1db71064, 0x3b6e20c8, 0x26d930ac,
        0x76dc4190, 0x6b6b51f4, 0x4db26158, 0x5005713c,
        0xedb88320, 0xf00f9344, 0xd6d6a3e8, 0xcb61b38c,
        0x9b64c2b0, 0x86d3d2d4, 0xa00ae278, 0xbdbdf21c
    };

        // Function to find the CRC of a given buffer 
        // length is the number of bytes to read starting at idx
        public static uint Crc32(byte[] buffer, int idx, int length)
        {
            // Requires idx + length to lie within buffer, or indexing throws. With length 0 the
            // result is 0, as the two all-ones masks cancel.
            uint crc = 0xffffffff;
            for (int i = 0; i < length; i++)
            {
                crc = crc ^ buffer[idx + i];
                // Each byte is folded in as two 4-bit steps through the 16-entry table, so both
                // lines are needed per byte.
                crc = tinf_crc32tab[crc & 0x0f] ^ (crc >> 4);
                crc = tinf_crc32tab[crc & 0x0f] ^ (crc >> 4);
            }
            return crc ^ 0xFFFFFFFFU;
        }
    }
}
