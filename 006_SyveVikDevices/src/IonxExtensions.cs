/*
 * Extension helpers: a dictionary insert-or-overwrite, plus enum lookups that return a member's
 * declared name or the text of its DescriptionAttribute.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Collections.Concurrent;
using System.ComponentModel;

namespace SyveVik.Devices
{
    public static class IonxExtensions
    {
        public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dict, TKey key, TValue value)
        {
            // Checking for the key first lets an existing entry be overwritten, because Add alone
            // would throw on a duplicate key.
            if (dict.ContainsKey(key))
            {
                dict[key] = value;
            }
            else
            {
                dict.Add(key, value);
            }
        }

        public static string GetName(this Enum enumValue)
        {
            return Enum.GetName(enumValue.GetType(), enumValue);
        }

        public static string GetDescription(this Enum enumValue)
        {
            // The enum member is reached as a field through its name so that its attributes can be
            // read. If it has no DescriptionAttribute, the name is returned instead.
            var memInfo = enumValue.GetType().GetField(enumValue.GetName());
            var descriptionAttributes = memInfo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            var attribute = descriptionAttributes.FirstOrDefault() as DescriptionAttribute;

            return attribute == null? enumValue.GetName() : attribute.Description;
        }
    }
}
