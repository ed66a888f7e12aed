/*
 * Low-level helpers for packet encoding and decoding. They split bytes into nibbles, convert
 * integers to little-endian byte arrays, and convert strings to and from Latin-1 bytes and
 * uppercase hex. They also convert between dates and GPS-epoch second counts shifted by a fixed
 * leap-second value, reverse or slice byte arrays, and map node and sensor numbers to module enum
 * values. The encoding and the leap-second count are static state shared by all of these methods.
 */
using System;
using System.Runtime.CompilerServices;
using System.Text;

namespace SyveVik.Devices.TSeries
{
    public static class TSeriesUtil
    {
		//
		// Byte manipulation
		//
		public static byte HighNibble(this byte b)
        {
            // For example, 0xA7 gives 0x0A and LowNibble gives 0x07.
            return (byte)((b & 0xF0) >> 4);
        }

        public static byte LowNibble(this byte b)
        {
            return (byte)(b & 0x0F);
        }

        //
        // Number Conversion
        //

        public static byte[] UInt32ToBytes(uint x)
        {
            // The least significant byte is stored first, so 0x12345678 gives {0x78, 0x56, 0x34,
            // 0x12}. Each masked value is at most 255, so Convert.ToByte never throws here.
            byte[] ret = new byte[4];

            ret[0] = Convert.ToByte(x & 0xFF);
            ret[1] = Convert.ToByte((x >> 8) & 0xFF);
            ret[2] = Convert.ToByte((x >> 16) & 0xFF);
            ret[3] = Convert.ToByte((x >> 24) & 0xFF);

            return ret;
        }

        public static byte[] UInt64ToBytes(ulong x)
        {
            byte[] ret = new byte[8];

            ret[0] = Convert.ToByte(x & 0xFF);
            ret[1] = Convert.ToByte((x >> 8) & 0xFF);
            ret[2] = Convert.ToByte((x >> 16) & 0xFF);
            ret[3] = Convert.ToByte((x >> 24) & 0xFF);
            ret[4] = Convert.ToByte((x >> 32) & 0xFF);
            ret[5] = Convert.ToByte((x >> 40) & 0xFF);
            ret[6] = Convert.ToByte((x >> 48) & 0xFF);
            ret[7] = Convert.ToByte((x >> 56) & 0xFF);


            return ret;
        }

        public static byte[] UInt16ToBytes(UInt16 x)
        {
            byte[] ret = new byte[2];

            ret[0] = Convert.ToByte(x & 0xFF);
            ret[1] = Convert.ToByte((x >> 8) & 0xFF);

            return ret;
        }

        public static byte[] Int16ToBytes(Int16 x)
        {
            byte[] ret = new byte[2];

            // x is sign-extended to int before shifting, and the 0xFF masks keep Convert.ToByte
            // from seeing a negative value. For example, -2 gives {0xFE, 0xFF}.
            ret[0] = Convert.ToByte(x & 0xFF);
            ret[1] = Convert.ToByte((x >> 8) & 0xFF);

            return ret;
        }

        public static byte[] StringToBytes(string s)
        {
            return ENCODING.GetBytes(s);
        }

        public static byte[] HexStringToBytes(string s)
        {
            // Pad the string with a leading 0 if necessary

            if (s.Length % 2 == 1) s = '0' + s;

            int NumberChars = s.Length;
            byte[] bytes = new byte[NumberChars / 2];
            // An odd-length input is padded first, so "F0A" becomes "0F0A" and gives {0x0F, 0x0A}.
            // A non-hex character makes Convert.ToByte throw a FormatException.
            for (int i = 0; i < NumberChars; i += 2)
                bytes[i / 2] = Convert.ToByte(s.Substring(i, 2), 16);

            return bytes;
        }

        public static string BytesToString(byte[] b)
        {
            // A null array throws a plain Exception, not an ArgumentNullException.
            if (b == null)
                throw new Exception("no bytes");

            return ENCODING.GetString(b);
        }

        public static string BytesToString(byte[] b, int index, int count)
        {
            if (b == null)
                throw new Exception("no bytes");

            return ENCODING.GetString(b, index, count);
        }

        public static string BytesToHexString(byte[] input)
        {
            StringBuilder hexString = new StringBuilder(input.Length * 2);
            foreach (byte c in input)
            {
                // Each byte becomes two lowercase digits, and the whole string is then uppercased,
                // so {0x0F, 0x0A} gives "0F0A".
                hexString.AppendFormat("{0:x2}", c);
            }

            return hexString.ToString().ToUpper();
        }

        public static System.DateTime GpsTimeIntervalToDate(int interval)
        {
            System.DateTime gpsStart = new System.DateTime(1980, 1, 6, 0, 0, 0);
            // The leap seconds are subtracted here and added in DateToGpsTimeInterval, so a
            // whole-second round trip returns the same interval. An interval of 15 maps to the
            // epoch itself.
            return gpsStart.AddSeconds(interval - GPSLeapSeconds);
        }

        public static int DateToGpsTimeInterval(System.DateTime time)
        {
            // gps date is the number of whole seconds since January 6th, 1980
            System.DateTime gpsStart = new System.DateTime(1980, 1, 6, 0, 0, 0);
            // The cast truncates fractional seconds toward zero.
            return (int)(time.Subtract(gpsStart).TotalSeconds + GPSLeapSeconds);
        }

        public static System.DateTime UnsignedGpsTimeIntervalToDate(uint interval)
        {
            System.DateTime gpsStart = new System.DateTime(1980, 1, 6, 0, 0, 0);
            // uint minus int is computed as long, so an interval below 15 gives a date just before
            // the epoch instead of wrapping around.
            return gpsStart.AddSeconds(interval - GPSLeapSeconds);
        }

        public static uint DateToUnsignedGpsTimeInterval(System.DateTime time)
        {
            // gps date is the number of whole seconds since January 6th, 1980
            System.DateTime gpsStart = new System.DateTime(1980, 1, 6, 0, 0, 0);
            return (uint)(time.Subtract(gpsStart).TotalSeconds + GPSLeapSeconds);
        }

        //
        // Byte manipulation
        //

        public static byte[] ChangeEndianess(byte[] dataIn)
        {
            byte[] returnArray = new byte[dataIn.Length];

            for (int j = 0; j < dataIn.Length; ++j)
            {
                // This writes into a new array, so the input is left unchanged. For example, {1,
                // 2, 3} gives {3, 2, 1}.
                returnArray[dataIn.Length - j - 1] = dataIn[j];
            }

            return returnArray;
        }

        public static byte[] ChangeEndianess(byte[] dataIn, int startIndex, int length)
        {
            // The slice is copied first, so only that range is reversed and the caller's array is
            // never touched.
            byte[] swapArray = SubArray(dataIn, startIndex, length);

            return ChangeEndianess(swapArray);
        }

        public static byte[] SubArray(byte[] dataIn, int startIndex, int length)
        {
            var returnArray = new byte[length];

            // Array.Copy throws if startIndex + length runs past the end of dataIn.
            Array.Copy(dataIn, startIndex, returnArray, 0, length);

            return returnArray;
        }

        //
        // Module format conversion
        //

        public static TSeriesDeviceModule NodeNumberToModule(byte NodeNumber)
        {
            // XOR with 0x10 is its own inverse, which lets ModuleToNodeNumber undo it. Node 16
            // maps to offset 0 (MOD_WIRELESS_NODE_16), node 17 to offset 1, and node 0 to offset
            // 16.
            return (TSeriesDeviceModule)((byte)TSeriesDeviceModule.MOD_WIRELESS_NODE_16 + (byte)(NodeNumber ^ MSB));
        }

        public static byte ModuleToNodeNumber(TSeriesDeviceModule module)
        {
            // The offset is taken from MOD_WIRELESS_NODE_16 and then XORed, so offset 1 gives node
            // 17.
            return (byte)((byte)(module - (byte)TSeriesDeviceModule.MOD_WIRELESS_NODE_16) ^ MSB);
        }

        public static TSeriesDeviceModule SensorNumberToModule(byte SensorNumber)
        {
            // No XOR is applied here: sensor 3 is simply MOD_WIRELESS_SENSOR_0 + 3.
            return (TSeriesDeviceModule)((byte)TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0 + SensorNumber);
        }

        public static byte ModuleToSensorNumber(TSeriesDeviceModule module)
        {
            return (byte)(module - (byte)TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0);
        }

        //
        // Generic constants
        //

        private const byte MSB = 0x10;
        private const TSeriesDeviceModule FIRST_NODE = TSeriesDeviceModule.MOD_WIRELESS_NODE_16;
        private const TSeriesDeviceModule FIRST_SENSOR = TSeriesDeviceModule.MOD_WIRELESS_SENSOR_0;

        /// <summary>
        /// Used by all four GPS conversions. It is subtracted going to a DateTime and added going
        /// to an interval.
        /// </summary>
        private static int GPSLeapSeconds = 15;

        /// <summary>
        /// Latin-1 maps each character from U+0000 to U+00FF to a single byte with the same value,
        /// so byte arrays round-trip through strings unchanged.
        /// </summary>
        private static System.Text.Encoding ENCODING = System.Text.Encoding.GetEncoding("ISO-8859-1");
    }

}
