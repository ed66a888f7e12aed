using System;
using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography
{
    /// <summary>
    /// A provider for decrypting device device keys using the "master" server keys
    /// </summary>
    public interface IAesPrivateKeyProvider
    {
        /// <summary>
        /// Gets the device private key based on a device id
        /// </summary>
        Task<AesPrivateKey> GetDevicePrivateKey(ReadOnlyMemory<byte> deviceId);
    }
}
