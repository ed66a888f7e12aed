/*
 * Factory that ignores the device id and hands back the same NullEncryptor on every call through a
 * task completed in the constructor.
 */
using System.Buffers;
using System.Threading.Tasks;

namespace SyveVik.Devices.Cryptography.Device.Encryption
{
    public class NullDeviceEncryptorFactory : IDeviceEncryptorFactory
    {
        public NullDeviceEncryptorFactory()
        {
            _encryptor = new NullEncryptor();
            // Completed once here, so calls return one finished task without allocating.
            _tcs = new TaskCompletionSource<IDeviceEncryptor>();
            _tcs.SetResult(_encryptor);
        }

        private readonly IDeviceEncryptor _encryptor;
        private readonly TaskCompletionSource<IDeviceEncryptor> _tcs;

        public Task<IDeviceEncryptor> CreateDeviceEncryptorAsync(string deviceId)
        {
            return _tcs.Task;
        }
    }
}
