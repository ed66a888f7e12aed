// Stand-in for the Splitio SDK's SplitFactory, ConfigurationOptions and ISplitClient (the package
// is not served here). It always works as the SDK's "localhost" mode: treatments come from a local
// file, one "split_name treatment" pair a line ('#' starts a comment), read from
// ConfigurationOptions.LocalhostFilePath or, when that is not set, from ".split" in the user's home
// folder. A split the file does not name gets "control", as the SDK answers.
using System;
using System.Collections.Generic;
using System.IO;
using Splitio.Services.Client.Interfaces;

namespace Splitio.Services.Client.Classes
{
    public class ConfigurationOptions
    {
        public string LocalhostFilePath { get; set; }
    }

    public class SplitFactory
    {
        private readonly ConfigurationOptions _options;

        public SplitFactory(string apiKey, ConfigurationOptions options)
        {
            _options = options ?? new ConfigurationOptions();
        }

        public ISplitClient Client()
        {
            var path = _options.LocalhostFilePath
                       ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".split");
            return new LocalhostSplitClient(path);
        }
    }

    internal class LocalhostSplitClient : ISplitClient
    {
        private const string Control = "control";
        private readonly Dictionary<string, string> _treatments = new Dictionary<string, string>();

        public LocalhostSplitClient(string path)
        {
            if (!File.Exists(path))
            {
                return;
            }

            foreach (var line in File.ReadAllLines(path))
            {
                var parts = line.Split('#')[0].Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length >= 2)
                {
                    _treatments[parts[0]] = parts[1];
                }
            }
        }

        /// <summary>
        /// The file is read when the client is made, so the client is ready at once.
        /// </summary>
        public void BlockUntilReady(int blockMilisecondsUntilReady)
        {
        }

        public string GetTreatment(string key, string feature)
        {
            return _treatments.TryGetValue(feature, out var treatment) ? treatment : Control;
        }
    }
}
