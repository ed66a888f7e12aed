using System;
using System.Security.Cryptography;

namespace SyveVik.Devices.Cryptography.Device.Transform
{
    /// <summary>
    /// An AES cryptographic transform configured for a single device
    /// </summary>
    public interface IConfiguredTransform : IDisposable
    {
        /// <summary>
        /// Device "String" ID
        /// </summary>
        string DeviceId { get; }
        
        /// <summary>
        /// A cryptographic transform that's ready to go for a particular device
        /// </summary>
        ICryptoTransform Transform { get; }
    }
}
