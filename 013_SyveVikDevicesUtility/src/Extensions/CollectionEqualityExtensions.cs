/*
 * Compares arrays, read-only lists and read-only dictionaries by their contents rather than by
 * reference. Each method settles the cheap cases first, in the same order: the same reference
 * (including both null) is equal, one null is unequal, and differing sizes are unequal. Only then
 * are elements compared with IEquatable Equals.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace SyveVik.Devices.Utility.Extensions
{
    public static class CollectionEqualityExtensions
    {
        /// <summary>
        /// Compares element by element and is order-sensitive, so {1,2} and {2,1} are unequal.
        /// </summary>
        public static bool ValueEquals<T>(this T[] l1, T[] l2) where T : IEquatable<T>
        {
            if (l1 == l2)
            {
                return true;
            }
            if (l1 == null)
            {
                return false;
            }
            if (l2 == null)
            {
                return false;
            }
            if (l1.Length != l2.Length)
            {
                return false;
            }

            for (int i = 0; i < l1.Length; i++)
            {
                if (!l1[i].Equals(l2[i]))
                    return false;
            }

            return true;
        }

        /// <summary>
        /// Order is ignored: each item of l1 only needs one equal item somewhere in l2, found by a
        /// linear scan, so the cost grows with Count squared.
        /// </summary>
        public static bool ListEquals<T>(IReadOnlyList<T> l1, IReadOnlyList<T> l2) where T : IEquatable<T>
        {
            if (l1 == l2)
            {
                return true;
            }
            if (l1 == null)
            {
                return false;
            }
            if (l2 == null)
            {
                return false;
            }
            if (l1.Count != l2.Count)
            {
                return false;
            }
            foreach (T item in l1)
            {
                bool found = false;
                foreach (T item2 in l2)
                {
                    if (item.Equals(item2))
                    {
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Keys are matched through d2's own lookup and values through V.Equals; with equal counts,
        /// every key of d1 being present in d2 with an equal value is enough.
        /// </summary>
        public static bool DictionaryEquals<K, V>(IReadOnlyDictionary<K, V> d1, IReadOnlyDictionary<K, V> d2) where V : IEquatable<V>
        {
            if (d1 == d2)
            {
                return true;
            }
            if (d1 == null)
            {
                return false;
            }
            if (d2 == null)
            {
                return false;
            }
            if (d1.Count != d2.Count)
            {
                return false;
            }
            foreach (KeyValuePair<K, V> item in d1)
            {
                if (!d2.ContainsKey(item.Key))
                {
                    return false;
                }
                V v = item.Value;
                if (!v.Equals(d2[item.Key]))
                {
                    return false;
                }
            }
            return true;
        }
    }
}
