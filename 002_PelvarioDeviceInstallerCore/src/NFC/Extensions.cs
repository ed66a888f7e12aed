/*
 * Converts integers to and from byte arrays in a chosen byte order, and moves a cursor through a
 * buffer. The Write and Read methods take the offset by ref and advance it by the bytes written or
 * read, so consecutive calls lay out or parse fields back to back. CorrectForEndianness sets the
 * byte order by reversing BitConverter output only when the host order differs from the one
 * requested. Little-endian is the default for every method that takes the flag. Hex, concatenation
 * and struct marshalling helpers complete the buffer tooling.
 */
using System;
using System.Linq;
using System.Runtime.InteropServices;

namespace Pelvario.DeviceInstaller.Core.NFC
{
    public static class Extensions
    {
        /// <summary>
        /// Default order for every conversion here; changing it changes the byte layout for all
        /// callers that omit the flag.
        /// </summary>
        private const bool DefaultIsLittleEndian = true;

        /// <summary>
        /// Example: (ushort)0x1234 gives {0x34, 0x12} by default and {0x12, 0x34} with
        /// isLittleEndian false, whatever the host order.
        /// </summary>
        public static byte[] GetBytes(this ushort value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        public static byte[] GetBytes(this short value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        public static byte[] GetBytes(this uint value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        public static byte[] GetBytes(this int value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        public static byte[] GetBytes(this ulong value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        public static byte[] GetBytes(this long value, bool isLittleEndian = DefaultIsLittleEndian)
        {
            return CorrectForEndianness(BitConverter.GetBytes(value), isLittleEndian);
        }

        /// <summary>
        /// The Write overloads store at offset and leave it just past the written bytes; none of
        /// them grows the buffer, so writing past its end throws IndexOutOfRangeException.
        /// </summary>
        public static void Write(this byte[] buffer, byte value, ref int offset)
        {
            buffer[offset++] = value;
        }

        public static void Write(this byte[] buffer, short value, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            CopyToBuffer(buffer, value.GetBytes(isLittleEndian), ref offset);
        }

        /// <summary>
        /// A ushort argument binds here by implicit widening and writes four bytes, while a uint
        /// binds to the long overload and writes eight.
        /// </summary>
        public static void Write(this byte[] buffer, int value, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            CopyToBuffer(buffer, value.GetBytes(isLittleEndian), ref offset);
        }

        public static void Write(this byte[] buffer, long value, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            CopyToBuffer(buffer, value.GetBytes(isLittleEndian), ref offset);
        }

        public static void Write(this byte[] buffer, byte[] data, ref int offset)
        {
            CopyToBuffer(buffer, data, ref offset);
        }

        public static byte ReadByte(this byte[] buffer, ref int offset)
        {
            byte result = buffer[offset];
            offset++;
            return result;
        }

        /// <summary>
        /// Returns a copy of length bytes starting at offset, then advances offset; a length of
        /// zero returns an empty array and leaves offset unchanged.
        /// </summary>
        public static byte[] ReadBytes(this byte[] buffer, ref int offset, int length)
        {
            byte[] bytes = buffer.GetBytes(offset, length);

            offset += length;

            return bytes;
        }

        /// <summary>
        /// The To* methods parse from the start of the buffer with a local cursor at zero; extra
        /// trailing bytes are ignored, and too few make Buffer.BlockCopy throw ArgumentException.
        /// </summary>
        public static short ToInt16(this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadInt16(ref offset, isLittleEndian);
        }

        public static ushort ToUInt16(this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadUInt16(ref offset, isLittleEndian);
        }

        public static int ToInt32(this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadInt32(ref offset, isLittleEndian);
        }

        public static uint ToUInt32(this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadUInt32(ref offset, isLittleEndian);
        }

        public static long ToInt64(this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadInt64(ref offset, isLittleEndian);
        }

        public static ulong ToUInt64 (this byte[] buffer, bool isLittleEndian = DefaultIsLittleEndian)
        {
            int offset = 0;
            return buffer.ReadUInt64(ref offset, isLittleEndian);
        }

        /// <summary>
        /// Example: {0x34, 0x12} at offset 0 yields 0x1234 and moves offset to 2; with
        /// isLittleEndian false the same bytes yield 0x3412.
        /// </summary>
        public static short ReadInt16(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 2, isLittleEndian);

            return BitConverter.ToInt16(bytes, 0);
        }

        public static ushort ReadUInt16(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 2, isLittleEndian);

            return BitConverter.ToUInt16(bytes, 0);
        }

        public static int ReadInt32(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 4, isLittleEndian);

            return BitConverter.ToInt32(bytes, 0);
        }

        public static uint ReadUInt32(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 4, isLittleEndian);

            return BitConverter.ToUInt32(bytes, 0);
        }

        public static long ReadInt64(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 8, isLittleEndian);

            return BitConverter.ToInt64(bytes, 0);
        }

        public static ulong ReadUInt64(this byte[] buffer, ref int offset, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] bytes = buffer.CopyFromBuffer(ref offset, 8, isLittleEndian);

            return BitConverter.ToUInt64(bytes, 0);
        }

        /// <summary>
        /// Reads two hex digits for each byte, starting at even positions, so "0A1f" becomes {0x0A,
        /// 0x1F}; an odd length makes the last Substring throw.
        /// </summary>
        public static byte[] ToByteArray(this string hex)
        {
            return Enumerable.Range(0, hex.Length)
                .Where(x => x % 2 == 0)
                .Select(x => Convert.ToByte(hex.Substring(x, 2), 16))
                .ToArray();
        }

        /// <summary>
        /// Writes upper-case digits with no separators, so {0x0A, 0x1F} becomes "0A1F", the reverse
        /// of ToByteArray.
        /// </summary>
        public static string ToHexString(this byte[] data)
        {
            return string.Join("", data.Select(x => x.ToString("X2")));
        }

        /// <summary>
        /// Joins the arrays in argument order into one new array, which is how Apdu builds a
        /// command frame.
        /// </summary>
        public static byte[] Concat(params byte[][] arrays)
        {
            return arrays.SelectMany(x => x).ToArray();
        }

        /// <summary>
        /// A length of zero returns before BlockCopy, so offset is not checked in that case.
        /// </summary>
        public static byte[] GetBytes(this byte[] buffer, int offset, int length)
        {
            if (length == 0)
            {
                return new byte[0];
            }

            byte[] data = new byte[length];

            Buffer.BlockCopy(buffer, offset, data, 0, length);

            return data;
        }

        /// <summary>
        /// Pins the array so its address stays fixed while Marshal copies bytes into a new T; the
        /// marshalled layout of T decides how many bytes are read.
        /// </summary>
        public static T ToStruct<T>(this byte[] bytes) where T : struct
        {
            var gcHandle = GCHandle.Alloc(bytes, GCHandleType.Pinned);

            var strut = (T)Marshal.PtrToStructure(gcHandle.AddrOfPinnedObject(), typeof(T));

            gcHandle.Free();

            return strut;
        }

        /// <summary>
        /// Reverses the array in place, so it is given only freshly built arrays; on a
        /// little-endian host a big-endian request reverses and a little-endian one does not.
        /// </summary>
        private static byte[] CorrectForEndianness(byte[] bytes, bool isLittleEndian = DefaultIsLittleEndian)
        {
            if (BitConverter.IsLittleEndian != isLittleEndian)
            {
                Array.Reverse(bytes);
            }

            return bytes;
        }
        /// <summary>
        /// Copies byte by byte, so a buffer that is too short is partly written before the
        /// exception.
        /// </summary>
        private static void CopyToBuffer(byte[] buffer, byte[] data, ref int offset)
        {
            foreach (byte x in data)
            {
                buffer[offset++] = x;
            }
        }

        /// <summary>
        /// Copies into a new array before reordering, which leaves the source buffer unchanged, and
        /// only then advances offset by count.
        /// </summary>
        private static byte[] CopyFromBuffer(this byte[] buffer, ref int offset, int count, bool isLittleEndian = DefaultIsLittleEndian)
        {
            byte[] field = new byte[count];

            Buffer.BlockCopy(buffer, offset, field, 0, count);

            field = CorrectForEndianness(field, isLittleEndian);

            offset += count;

            return field;
        }
    }
}
