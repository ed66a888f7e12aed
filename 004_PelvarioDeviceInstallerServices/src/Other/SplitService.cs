/*
 * Wraps a Split feature-flag client. Initialize builds the client from the configured API key on a
 * thread-pool task and waits up to ten seconds for it to become ready. After that, GetTreatment
 * asks for a flag's treatment under a fixed key. Setup failures are logged, not thrown.
 */
using System;
using System.Threading.Tasks;
using Splitio.Services.Client.Classes;
using Splitio.Services.Client.Interfaces;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Other
{
    public class SplitService : ISplitService
    {
        // Properties
        private SplitConfig _config;
        private ISplitClient _client;

        // Constructors
        public SplitService(SplitConfig config)
        {
            _config = config;
        }

        // Methods
        public async Task Initialize()
        {
            await Task.Run(() =>
            {
                try
                {
                    ConfigurationOptions configurationOptions = new ConfigurationOptions();
                    var splitClientFactory = new SplitFactory(_config.ApiKey, configurationOptions);
                    _client = splitClientFactory.Client();
                    _client.BlockUntilReady(10000); // 10s max block time
                }
                catch (Exception e)
                {
                    Log.Error(e, "Error Initializing Split Service");
                }
            });
        }

        public string GetTreatment(string splitName)
        {
            // Returns null when _client was never assigned, as when Initialize has not run or
            // failed before assignment.
            return _client?.GetTreatment("DEVICE_INSTALLER_APP", splitName);
        }
    }
}
