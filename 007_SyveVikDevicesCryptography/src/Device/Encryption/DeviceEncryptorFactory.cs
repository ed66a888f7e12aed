/*
 * Builds a DeviceEncryptor per device id by awaiting a transform for that id and pairing it with a
 * shared key stream factory, KeyStreamFactory.Default when none is given.
 */
using System;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography.Device.Transform;
using SyveVik.Devices.Cryptography.KeyStream;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    public class DeviceEncryptorFactory : IDeviceEncryptorFactory
    {
        public DeviceEncryptorFactory(IConfiguredTransformFactory transformFactory, IKeyStreamFactory keyStreamFactory = null)
        {
            _transformFactory = transformFactory;
            _keyStreamFactory = keyStreamFactory ?? KeyStreamFactory.Default;
        }


        private readonly IConfiguredTransformFactory _transformFactory;
        private readonly IKeyStreamFactory _keyStreamFactory;

        public async Task<IDeviceEncryptor> CreateDeviceEncryptorAsync(string deviceId)
        {
            var transform = await _transformFactory.CreateTransformAsync(deviceId);
            // Each call yields a new transform; the caller disposes the encryptor to release it.
            return new DeviceEncryptor(transform, _keyStreamFactory);
        }
    }
}
