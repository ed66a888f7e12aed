/*
 * Key provider that returns one base64 key for every device id, as a completed task cached at
 * construction.
 */
using System;
using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.KeyProviders
{
    public class ConstantBase64EncodedKeyProvider : IEncodedKeyProvider
    {
        private readonly Task<string> _cachedResult;

        public ConstantBase64EncodedKeyProvider(byte[] buffer)
        {
            _cachedResult = Task.FromResult(
                Convert.ToBase64String(buffer)
            );
        }

        public ConstantBase64EncodedKeyProvider(string base64Key)
        {
            // Decoding only checks the input; a null or malformed string ends in a plain Exception
            // and the original exception is dropped.
            try
            {
                Convert.FromBase64String(base64Key);
            }
            catch (Exception)
            {
                throw new Exception("Device Key was not valid base64 string");
            }
            _cachedResult = Task.FromResult(base64Key);
        }

        public Task<string> GetPrivateKeyByDeviceIdAsync(string deviceId) => _cachedResult;
    }
}
