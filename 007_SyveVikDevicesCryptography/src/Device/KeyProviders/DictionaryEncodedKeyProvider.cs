/*
 * Looks up each device id's base64 key in a caller-supplied dictionary and returns it as a
 * completed task.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.KeyProviders
{
    public class DictionaryEncodedKeyProvider : IEncodedKeyProvider
    {
        private readonly IDictionary<string, string> _lookup;

        public DictionaryEncodedKeyProvider(IDictionary<string, string> lookup)
        {
            _lookup = lookup;
        }

        /// <summary>
        /// DefaultConfiguredTransformFactory passes a null result to base64 decoding, which throws.
        /// </summary>
        public Task<string> GetPrivateKeyByDeviceIdAsync(string deviceId)
        {
            // An unknown device id has no key: null.
            return Task.FromResult(_lookup.TryGetValue(deviceId, out var key) ? key : null);
        }
    }
}
