/*
 * Returns a random value for a primitive T by testing typeof(T) against a fixed list of types and
 * boxing the result through object so it can be cast to T. Types outside the list get default(T).
 */
using System;
using System.Text;

namespace SyveVik.Devices.Util
{
    /// <summary>
    /// EXPERIMENTAL !
    /// </summary>
    public static class RandomExtensions
    {
        /// <summary>
        /// Random source doesn't allow for MIN_VALUE or MAX_VALUE + 1 limits
        /// </summary>
        public static T Next<T>(this Random r)
        {
            Type t = typeof(T);
            if (typeof(T) == typeof(bool))
            {
                // The result is true when NextDouble exceeds 0.5.
                return (T)(object)(r.NextDouble() > .5);
            }
            if (t == typeof(byte))
            {
                // Random.Next excludes its upper bound, so adding 1 (computed as int) lets the
                // type's MaxValue be returned.
                return (T)(object)((byte)r.Next(byte.MinValue, byte.MaxValue + 1));
            }

            if (t == typeof(sbyte))
            {
                return (T)(object)((sbyte)r.Next(sbyte.MinValue, sbyte.MaxValue + 1));
            }

            if (t == typeof(ushort))
            {
                return (T)(object)((ushort)r.Next(ushort.MinValue, ushort.MaxValue + 1));
            }

            if (t == typeof(short))
            {
                return (T)(object)((short)r.Next(short.MinValue, short.MaxValue + 1));
            }

            if (t == typeof(uint))
            {
                // NextDouble is always below 1, and the cast truncates, so the result ranges from
                // 0 to uint.MaxValue - 1.
                return (T)(object)((uint)(r.NextDouble() * uint.MaxValue));
            }

            if (t == typeof(int))
            {
                // Only non-negative values are produced, from 0 to int.MaxValue - 1.
                return (T)(object)((int)(r.NextDouble() * int.MaxValue));
            }

            if (t == typeof(ulong))
            {
                return (T)(object)((ulong)(r.NextDouble() * (ulong.MaxValue + 1.0)));
            }

            if (t == typeof(long))
            {
                return (T)(object)((long)(r.NextDouble() * (long.MaxValue + 1.0)));
            }

            if (t == typeof(float))
            {
                // The value is the NextDouble result narrowed to float.
                return (T)(object)((float)r.NextDouble());
            }

            if (t == typeof(double))
            {
                return (T)(object)r.NextDouble();
            }

            if (t == typeof(bool))
            {
                return (T)(object)(r.NextDouble() > .5);
            }

            if (t == typeof(string))
            {
                // The length is between 0 and 255 inclusive.
                int length = r.Next(0, 256);
                byte[] bytes = new byte[length];
                r.NextBytes(bytes);

                for (int i = 0; i < bytes.Length; i++)
                {
                    // Bytes below '0' (48) or above 127 are redrawn from 48 to 126, so the string
                    // only contains codes 48 to 127.
                    if (bytes[i] < (byte)'0' || bytes[i] > 127)
                    {
                        bytes[i] = (byte)r.Next((int)'0', 127);
                    }
                }

                return (T)(object)Encoding.ASCII.GetString(bytes);
            }

            // Any type not in the list gets default(T), for example null for a reference type.
            return default(T);
        }
    }
}
