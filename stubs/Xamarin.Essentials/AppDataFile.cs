// Part of the Xamarin.Essentials stand-in: where a phone keeps an app's preferences and secure storage in
// the app's own storage, this keeps them as JSON files in a folder of the user's data folder
// (Environment.SpecialFolder.LocalApplicationData/<name of the program's entry assembly>/).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace Xamarin.Essentials
{
    /// <summary>A string map kept in one JSON file of the app's data folder, read once, written on each change.</summary>
    internal sealed class AppDataFile
    {
        private readonly object _lock = new object();
        private readonly string _fileName;
        private readonly bool _ownerOnly;
        private Dictionary<string, string> _values;

        internal AppDataFile(string fileName, bool ownerOnly)
        {
            _fileName = fileName;
            _ownerOnly = ownerOnly;
        }

        private static string Folder
        {
            get
            {
                string app = Assembly.GetEntryAssembly()?.GetName().Name ?? "app";
                return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), app);
            }
        }

        internal string Get(string key)
        {
            lock (_lock)
            {
                return Values.TryGetValue(key, out string value) ? value : null;
            }
        }

        internal void Set(string key, string value)
        {
            lock (_lock)
            {
                Values[key] = value;
                Save();
            }
        }

        internal bool Remove(string key)
        {
            lock (_lock)
            {
                bool removed = Values.Remove(key);
                if (removed)
                {
                    Save();
                }
                return removed;
            }
        }

        internal void Clear()
        {
            lock (_lock)
            {
                Values.Clear();
                Save();
            }
        }

        private Dictionary<string, string> Values
        {
            get
            {
                if (_values == null)
                {
                    string path = Path.Combine(Folder, _fileName);
                    _values = File.Exists(path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? new Dictionary<string, string>()
                        : new Dictionary<string, string>();
                }
                return _values;
            }
        }

        private void Save()
        {
            string folder = Folder;
            Directory.CreateDirectory(folder);
            // Written beside the file, then moved over it, so a reader never sees half a file.
            string path = Path.Combine(folder, _fileName);
            string temp = path + "." + Guid.NewGuid().ToString("N") + ".tmp";
            File.WriteAllText(temp, JsonSerializer.Serialize(_values));
            if (_ownerOnly && !OperatingSystem.IsWindows())
            {
                File.SetUnixFileMode(temp, UnixFileMode.UserRead | UnixFileMode.UserWrite);
            }
            File.Move(temp, path, true);
        }
    }
}
