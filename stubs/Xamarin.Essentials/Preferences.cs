// Stands in for Xamarin.Essentials' Preferences: the app's settings, kept in preferences.json in the app's
// data folder (see AppDataFile).
using System.Globalization;

namespace Xamarin.Essentials
{
    /// <summary>Stores the app's settings by key; they outlast the program.</summary>
    public static class Preferences
    {
        private static readonly AppDataFile _file = new AppDataFile("preferences.json", false);

        /// <summary>The string stored under <paramref name="key"/>, else <paramref name="defaultValue"/>.</summary>
        public static string Get(string key, string defaultValue)
        {
            return _file.Get(key) ?? defaultValue;
        }

        /// <summary>The number stored under <paramref name="key"/>, else <paramref name="defaultValue"/>.</summary>
        public static int Get(string key, int defaultValue)
        {
            return int.TryParse(_file.Get(key), NumberStyles.Integer, CultureInfo.InvariantCulture, out int value) ? value : defaultValue;
        }

        /// <summary>The flag stored under <paramref name="key"/>, else <paramref name="defaultValue"/>.</summary>
        public static bool Get(string key, bool defaultValue)
        {
            return bool.TryParse(_file.Get(key), out bool value) ? value : defaultValue;
        }

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/>; null removes the key.</summary>
        public static void Set(string key, string value)
        {
            if (value == null)
            {
                _file.Remove(key);
            }
            else
            {
                _file.Set(key, value);
            }
        }

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/>.</summary>
        public static void Set(string key, int value)
        {
            _file.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/>.</summary>
        public static void Set(string key, bool value)
        {
            _file.Set(key, value.ToString(CultureInfo.InvariantCulture));
        }
    }
}
