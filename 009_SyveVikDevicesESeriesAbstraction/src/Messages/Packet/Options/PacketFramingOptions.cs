using System;
using SyveVik.Devices.Cryptography.Device.Encryption;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options
{
    /// <summary>
    /// Options of the packet framer: id length, the encryptor source and the id check.
    /// </summary>
    public class PacketFramingOptions
    {
        /// <summary>
        /// Number of device-id bytes in the packet header (header = 6 + this)
        /// </summary>
        public int DeviceIdLength { get; set; } = 9;

        /// <summary>
        /// Creates the encryptor once the device id is known
        /// </summary>
        public IDeviceEncryptorFactory EncryptorFactory { get; set; }

        /// <summary>
        /// Checks the device id; the default accepts every id
        /// </summary>
        public DeviceIdValidator DeviceIdValidator { get; set; } = new DeviceIdValidator(null);
    }

    /// <summary>
    /// Wraps the id predicate that PacketHeaderOptions.DeviceIdValidator holds.
    /// </summary>
    public class DeviceIdValidator
    {
        private readonly Func<string, bool> _isValid;

        /// <summary>
        /// A null predicate accepts every id
        /// </summary>
        public DeviceIdValidator(Func<string, bool> isValid)
        {
            _isValid = isValid;
        }

        /// <summary>
        /// Null when the id is valid, else the exception describing why not
        /// </summary>
        public Exception ValidateDeviceId(string deviceId)
        {
            if (_isValid == null || _isValid(deviceId)) return null;
            return new ArgumentException($"Invalid device id {deviceId}", nameof(deviceId));
        }
    }
}
