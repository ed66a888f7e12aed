// Stands in for Xamarin.Essentials' SecureStorage: where a phone keeps secrets in its key store, this keeps
// them in securestorage.json in the app's data folder, readable by the user only (see AppDataFile).
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Stores the app's secrets (tokens) by key; they outlast the program.</summary>
    public static class SecureStorage
    {
        private static readonly AppDataFile _file = new AppDataFile("securestorage.json", true);

        /// <summary>The value stored under <paramref name="key"/>, else null.</summary>
        public static Task<string> GetAsync(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }

            return Task.FromResult(_file.Get(key));
        }

        /// <summary>Stores <paramref name="value"/> under <paramref name="key"/>.</summary>
        public static Task SetAsync(string key, string value)
        {
            if (string.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException(nameof(key));
            }
            if (value == null)
            {
                throw new ArgumentNullException(nameof(value));
            }

            _file.Set(key, value);
            return Task.CompletedTask;
        }

        /// <summary>Removes the value under <paramref name="key"/>; true when there was one.</summary>
        public static bool Remove(string key)
        {
            return _file.Remove(key);
        }

        /// <summary>Removes every stored value.</summary>
        public static void RemoveAll()
        {
            _file.Clear();
        }
    }
}
