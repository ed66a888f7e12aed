using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.KeyProviders
{
    /// <summary>
    /// A private key provider that returns the key in base64 format
    /// </summary>
    public interface IEncodedKeyProvider
    {
        /// <summary>
        /// Gets the private key in Base64 form given a device's id.  Nulls if no key is available
        /// </summary>
        Task<string> GetPrivateKeyByDeviceIdAsync(string deviceId);
    }
}
