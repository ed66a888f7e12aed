using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    /// <summary>
    /// Creates the standard AES encryption provider
    /// </summary>
    public interface IDeviceEncryptorFactory
    {
        /// <summary>
        /// Creates a new device encryption provider generated for a device with un-transformed data
        /// </summary>
        Task<IDeviceEncryptor> CreateDeviceEncryptorAsync(string deviceId);
    }
}
