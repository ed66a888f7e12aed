/*
 * Overwrites a ref argument with a random value drawn from one Random instance shared by every
 * overload. The object overload does not draw a random value: it sets an enum to its middle member
 * and any other value to a new instance of its own type.
 */
using System;

namespace SyveVik.Devices.Util
{
    public static class ValueRandomizer
    {
        private static Random _random = new Random();

        public static void SetRandomValue(ref byte b)
        {
            // The exclusive upper bound plus 1 lets 255 be produced. The sbyte, Int16 and UInt16
            // overloads use the same pattern.
            b = (byte)_random.Next(byte.MinValue, byte.MaxValue + 1);
        }

        public static void SetRandomValue(ref sbyte b)
        {
            b = (sbyte)_random.Next(sbyte.MinValue, sbyte.MaxValue + 1);
        }

        public static void SetRandomValue(ref Int16 b)
        {
            b = (Int16)_random.Next((int)short.MinValue, (int)short.MaxValue + 1);
        }

        public static void SetRandomValue(ref UInt16 b)
        {
            b = (UInt16)_random.Next((int)UInt16.MinValue, (int)UInt16.MaxValue + 1);
        }

        public static void SetRandomValue(ref Int32 b)
        {
            // int.MaxValue is the exclusive upper bound here, so that value itself is never
            // produced.
            b = (Int32)_random.Next(int.MinValue, int.MaxValue);
        }

        public static void SetRandomValue(ref UInt32 b)
        {

            // Math.Round lets both 0 and uint.MaxValue be produced, but each endpoint comes up
            // only about half as often as the values in between.
            b = (UInt32)Math.Round(_random.NextDouble() * (double)uint.MaxValue);
        }

        public static void SetRandomValue(ref Int64 b)
        {
            // Only non-negative values are produced.
            b = (Int64)Math.Round(_random.NextDouble() * (double)long.MaxValue);
        }

        public static void SetRandomValue(ref UInt64 b)
        {
            b = (UInt64)Math.Round(_random.NextDouble() * ((double)ulong.MaxValue + 1));
        }

        public static void SetRandomValue(ref float b)
        {
            b = (float)_random.NextDouble();
        }

        public static void SetRandomValue(ref double b)
        {
            b = (double)_random.NextDouble();
        }

        public static void SetRandomValue(ref object o)
        {
            // o must not be null, because GetType is called on it.
            if (o.GetType().IsEnum)
            {
                var values = Enum.GetValues(o.GetType());
                // The choice is fixed, not random. With 5 values the midpoint is 2, so the third
                // value in Enum.GetValues order is chosen.
                var midPoint = values.Length / 2;

                var index = 0;

                foreach (var v in values)
                {
                    if (index == midPoint)
                    {
                        o = v;
                        break;
                    }
                    index++;
                }
            }
            else
            {
                // This uses the parameterless constructor, so a value type such as int becomes its
                // zero value.
                o = Activator.CreateInstance(o.GetType());
            }
        }
    }
}
