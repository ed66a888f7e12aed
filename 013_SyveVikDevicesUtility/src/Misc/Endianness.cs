/*
 * Reverses the byte order of 16-, 32- and 64-bit integers. The signed overloads reinterpret their
 * bits through the unsigned ones, so the sign bit moves like any other bit.
 */
using System;

namespace SyveVik.Devices.Utility.Misc
{
    public static class Endianness
    {
        #region Int16

        public static Int16 Reverse(Int16 x)
        {
            return (Int16)Reverse((UInt16)x);
        }

        public static UInt16 Reverse(UInt16 x)
        {
            // The shifts run on int and the cast keeps the low 16 bits, so 0x1234 becomes 0x3412.
            return (UInt16)((x >> 8) | (x << 8));
        }

        #endregion

        #region Int32

        public static Int32 Reverse(Int32 x)
        {
            return (Int32)Reverse((UInt32)x);
        }

        /// <summary>
        /// For example, 0x11223344 becomes 0x33441122 and then 0x44332211.
        /// </summary>
        public static UInt32 Reverse(UInt32 x)
        {
            // swap adjacent 16-bit blocks
            x = (x >> 16) | (x << 16);
            // swap adjacent 8-bit blocks
            return ((x & 0xFF00FF00) >> 8) | ((x & 0x00FF00FF) << 8);
        }

        #endregion

        #region Int64

        public static Int64 Reverse(Int64 x)
        {
            return (Int64)Reverse((UInt64)x);
        }

        /// <summary>
        /// Each step swaps blocks half the size of the previous step, so 0x1122334455667788 becomes
        /// 0x8877665544332211 after three steps.
        /// </summary>
        public static UInt64 Reverse(UInt64 x)
        {
            // swap adjacent 32-bit blocks
            x = (x >> 32) | (x << 32);
            // swap adjacent 16-bit blocks
            x = ((x & 0xFFFF0000FFFF0000) >> 16) | ((x & 0x0000FFFF0000FFFF) << 16);
            // swap adjacent 8-bit blocks
            return ((x & 0xFF00FF00FF00FF00) >> 8) | ((x & 0x00FF00FF00FF00FF) << 8);
        }

        #endregion
    }
}
