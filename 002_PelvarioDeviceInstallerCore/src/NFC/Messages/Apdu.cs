/*
 * Builds command frames and parses response frames for the NFC link. CreateCommand concatenates
 * the four header bytes, an Lc length prefix for the data, the data itself and an Le field, and
 * leaves out each length field whose value is zero. Response.Parse splits a received frame into
 * its payload and the two trailing status bytes, which the IsSuccess and IsPasswordSuccess
 * extensions test.
 */
using System;

namespace Pelvario.DeviceInstaller.Core.NFC.Messages
{
    public static class Apdu
    {
        /// <summary>
        /// Example: cla 0x00, ins 0xA4, p1 0x04 and p2 0x00 with data {0xAA, 0xBB} and le 0 give 00
        /// A4 04 00 02 AA BB.
        /// </summary>
        public static byte[] CreateCommand(byte cla, byte ins, byte p1, byte p2, byte[] data = null, ushort le = 0)
        {
            // calculate Lc: after cla and ins
            byte[] lc = GetLc(data);

            data = data ?? new byte[0];

            byte[] segments = GetLe(le);

            var buffer = Extensions.Concat(new [] { cla, ins, p1, p2 }, lc, data, segments);

            return buffer;
        }

        /// <summary>
        /// Takes p1 and p2 as one two-byte array and otherwise delegates; a null array throws
        /// ArgumentNullException and any other length throws ArgumentException.
        /// </summary>
        public static byte[] CreateCommand(byte cla, byte ins, byte[] p, byte[] data = null, ushort le = 0)
        {
            if (p == null)
            {
                throw new ArgumentNullException(nameof(p));
            }

            if (p.Length != 2)
            {
                throw new ArgumentException($"Expected {nameof(p)} to have length {2} (found {p.Length})");
            }

            return CreateCommand(cla, ins, p[0], p[1], data, le);
        }

        /// <summary>
        /// Lengths from 1 to 255 use one byte; above that, a zero byte is followed by two length
        /// bytes from GetBytes, so 300 data bytes give a three-byte Lc starting with 0x00.
        /// </summary>
        private static byte[] GetLc(byte[] data)
        {
            // Determine Lc
            ushort dataLength = (ushort) (data?.Length ?? 0);

            byte[] lc;
            if (dataLength == 0)
            {
                // No data => no Lc.
                lc = new byte[0];
            }
            else if (dataLength <= byte.MaxValue)
            {
                // SHORT LC => a single length byte
                lc = new[] { (byte) data.Length };
            }
            else
            {
                // EXTENDED LC => a zero byte followed by two length bytes
                lc = new byte[3];

                Buffer.BlockCopy(dataLength.GetBytes(), 0, lc, 1, 2);
            }

            return lc;
        }

        private static byte[] GetLe(ushort le)
        {
            byte[] segments;

            if (le == 0)
            {
                // No Le.
                segments = new byte[0];
            }
            else if (le <= byte.MaxValue + 1)
            {
                // Values from 1 to 256 take one byte: 255 stays 0xFF and 256 casts to 0x00.
                segments = new[] { (byte) le };
            }
            else
            {
                segments = new byte[3];

                // Zero byte followed by two length bytes
                Buffer.BlockCopy(le.GetBytes(), 0, segments, 1, 2);
            }

            return segments;
        }

        public static bool IsSuccess(this Response response)
        {
            // Only Sw1 is compared, so any Sw2 paired with Sw1 0x90 counts as success; a null
            // response gives false.
            return response != null && response.Sw1 == 0x90;
        }

        public static bool IsPasswordSuccess(this Response response)
        {
            return response != null && response.Sw1 == 0x63 && response.Sw2 == 0x00;
        }

        public class Response
        {
            public const int SwLength = 2;

            public byte[] Data { get; }
            public byte Sw1 { get; }
            public byte Sw2 { get; }

            private Response(byte[] data, byte sw1, byte sw2)
            {
                Data = data;
                Sw1 = sw1;
                Sw2 = sw2;
            }

            /// <summary>
            /// Example: {0x01, 0x02, 0x90, 0x00} gives Data {0x01, 0x02}, Sw1 0x90 and Sw2 0x00; a
            /// two-byte buffer gives empty Data, and fewer bytes throw.
            /// </summary>
            public static Response Parse(byte[] buffer)
            {
                if (buffer == null)
                {
                    throw new ArgumentNullException(nameof(buffer));
                }

                if (buffer.Length < SwLength)
                {
                    throw new ArgumentException($"Buffer must be at least {SwLength} bytes (found {buffer.Length} bytes)", nameof(buffer));
                }

                int offset = 0;

                byte[] data = buffer.ReadBytes(ref offset, buffer.Length - SwLength);
                byte sw1 = buffer.ReadByte(ref offset);
                byte sw2 = buffer.ReadByte(ref offset);

                return new Response(data, sw1, sw2);
            }
        }
    }
}
