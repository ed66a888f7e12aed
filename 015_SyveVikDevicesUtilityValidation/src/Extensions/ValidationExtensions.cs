/*
 * Extension methods on bool that read as fluent logic and conditionals. And, Or and Not combine
 * values that are already computed. The two Then overloads run a delegate only when the bool is
 * true.
 */
using System;
using System.Runtime.CompilerServices;

namespace SyveVik.Devices.Utility.Validation.Extensions
{
    public static class ValidationExtensions
    {
        #region Logical Operations help

        /// <summary>
        /// The non-short-circuit &amp; operator is used, but both operands are evaluated as
        /// arguments before the call anyway, so true.And(Check()) always runs Check.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool And(this bool first, bool next) => first & next;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Or(this bool first, bool next) => first | next;

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static bool Not(this bool first) => !first;

        #endregion

        #region Conditional helper

        /// <summary>
        /// When antecedent is false, consequent is never invoked, so its side effects are skipped.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static void Then(this bool antecedent, Action consequent)
        {
            if (antecedent)
            {
                consequent();
            }
        }

        /// <summary>
        /// When antecedent is false, the delegate is not run and default(T) is returned: null for
        /// reference types, 0 for int.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static T Then<T>(this bool antecedent, Func<T> result)
        {
            if (antecedent)
            {
                return result();
            }
            else
            {
                return default(T);
            }
        }
        #endregion
    }
}
