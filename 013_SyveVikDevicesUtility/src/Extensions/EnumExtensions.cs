/*
 * Returns an enum value's ToString text, its member name where one matches.
 */
using System;

namespace SyveVik.Devices.Utility.Extensions
{
    public static class EnumExtensions
    {
        public static string GetName<TEnum>(this TEnum value) where TEnum : System.Enum
        {
            return value.ToString();
        }
    }
}
