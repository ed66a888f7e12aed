/*
 * Adds a Mask extension that wraps a sequence and a BitArray into a new MaskedEnumerable.
 */
using SyveVik.Devices.Utility.Misc;
using System.Collections;
using System.Collections.Generic;

namespace SyveVik.Devices.Utility.Extensions
{
    public static class EnumerableExtensions
    {
        public static MaskedEnumerable<T> Mask<T>(this IEnumerable<T> enumerable, BitArray ba)
        {
            return new Misc.MaskedEnumerable<T>(enumerable, ba);
        }
    }
}
