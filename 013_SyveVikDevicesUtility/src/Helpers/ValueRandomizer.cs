/*
 * Overwrites a ref argument with a pseudo-random value from the shared SRandom.Random instance.
 * Integers up to 16 bits use Next over their full range, while wider integers scale NextDouble by
 * the type's maximum. Float and double take NextDouble directly, and decimal scales
 * decimal.MaxValue by NextDoubleSigned. Objects get a fixed choice rather than a random one.
 */
using SyveVik.Devices.Utility.Crypt;
using System;
using System.Numerics;

namespace SyveVik.Devices.Utility.Helpers
{
    public static class ValueRandomizer
    {
        private static Random _random => SRandom.Random;

        public static void SetRandomValue(ref byte b)
        {
            b = (byte)_random.Next(0, 256);
        }

        public static void SetRandomValue(ref sbyte b)
        {
            b = (sbyte)_random.Next(-128, 128);
        }

        public static void SetRandomValue(ref short b)
        {
            b = (short)_random.Next(-32768, 32768);
        }

        public static void SetRandomValue(ref ushort b)
        {
            b = (ushort)_random.Next(0, 65536);
        }

        public static void SetRandomValue(ref int b)
        {
            b = _random.Next(int.MinValue, int.MaxValue);
        }

        public static void SetRandomValue(ref uint b)
        {
            // NextDouble lies in [0,1), so these wider types are scaled up toward MaxValue and
            // never come out negative.
            b = (uint)Math.Round(_random.NextDouble() * uint.MaxValue);
        }

        public static void SetRandomValue(ref long b)
        {
            b = (long)Math.Round(_random.NextDouble() * long.MaxValue);
        }

        public static void SetRandomValue(ref ulong b)
        {
            b = (ulong)Math.Round(_random.NextDouble() * ulong.MaxValue);
        }

        public static void SetRandomValue(ref float b)
        {
            b = (float)_random.NextDouble();
        }

        public static void SetRandomValue(ref double b)
        {
            b = _random.NextDouble();
        }

        public static void SetRandomValue(ref decimal d)
        {
            d = decimal.Multiply(decimal.MaxValue, (decimal)_random.NextDoubleSigned());
        }

        /// <summary>
        /// o must be non-null, since its runtime type drives the choice. An enum gets its middle
        /// declared value: with five values cutVal is 2, so the third is chosen, and an enum with
        /// no values leaves o unchanged. Any other type is replaced by a new instance from its
        /// parameterless constructor.
        /// </summary>
        public static void SetRandomValue(ref object o)
        {
            var type = o.GetType();

            if (type.IsEnum)
            {
                var values = Enum.GetValues(o.GetType());
                var cutVal = values.Length / 2;

                int j = 0;

                foreach(var val in values)
                {
                    if(j == cutVal)
                    {
                        o = val;
                        return;
                    }

                    j++;
                }

                return;
            }
            else
            {
                o = Activator.CreateInstance(o.GetType());

                return;
            }
        }
    }
}
