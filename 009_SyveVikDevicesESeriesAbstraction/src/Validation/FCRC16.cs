using System;

namespace SyveVik.Devices.Processing.Validation.CRC
{
    /// <summary>
    /// The CRC-16 of V2 frames: the PPP frame check sequence (RFC 1662, reflected polynomial
    /// 0x8408), seeded by the caller (0xFFFF) and returned without the final complement, so a run
    /// can be continued by passing its result as the next seed.
    /// </summary>
    public static class FCRC16
    {
        private static readonly ushort[] _table = CreateTable();

        /// <summary>
        /// Runs the CRC over <paramref name="data"/> from <paramref name="seed"/>. With
        /// <paramref name="doCrcTable"/> the lookup table is used, otherwise the bitwise loop; both
        /// give the same value.
        /// </summary>
        public static ushort RunFcs(ReadOnlySpan<byte> data, bool doCrcTable, ushort seed)
        {
            var fcs = seed;

            if (doCrcTable)
            {
                foreach (var b in data)
                    fcs = (ushort)((fcs >> 8) ^ _table[(fcs ^ b) & 0xFF]);

                return fcs;
            }

            foreach (var b in data)
                fcs = Step(fcs, b);

            return fcs;
        }

        private static ushort Step(ushort fcs, byte b)
        {
            fcs ^= b;
            for (var i = 0; i < 8; i++)
                fcs = (ushort)((fcs & 1) != 0 ? (fcs >> 1) ^ 0x8408 : fcs >> 1);

            return fcs;
        }

        private static ushort[] CreateTable()
        {
            var table = new ushort[256];
            for (var i = 0; i < 256; i++)
                table[i] = Step(0, (byte)i);

            return table;
        }
    }
}
