/*
 * Packs a BitArray into bytes, least significant bit first.
 */
using System.Collections;
namespace SyveVik.Devices.Utility.Extensions
{
    public static class BitArrayExtensions
    {
        public static byte[] GetBytes(this BitArray ba)
        {
            int length = ba.Length / 8;

            if (ba.Length % 8 > 0)
            {
                length++;

            }

            byte[] bytes = new byte[length];

            for (int i = 0; i < ba.Length; i++)
            {
                // Bit i lands in byte i/8 at position i%8, so 10 bits give 2 bytes and bit 9 sets
                // 0x02 of byte 1.
                bytes[i / 8] |= (byte)(System.Convert.ToByte(ba.Get(i)) << (i % 8));
            }

            return bytes;
        }
    }
}
