namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    /// <summary>
    /// Connection feature holding the encryptor acquired for the connected device.
    /// </summary>
    public interface IDeviceEncryptorFeature
    {
        /// <summary>
        /// The device's encryptor
        /// </summary>
        IDeviceEncryptor Encryptor { get; set; }
    }

    /// <inheritdoc />
    public class DeviceEncryptorFeature : IDeviceEncryptorFeature
    {
        /// <inheritdoc />
        public IDeviceEncryptor Encryptor { get; set; }
    }
}
