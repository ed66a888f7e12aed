using System;
using System.Text;
using System.Threading.Tasks;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features
{
    /// <summary>
    /// Connection feature carrying the device id read from the first packet header.
    /// </summary>
    public interface IDeviceIdFeature
    {
        /// <summary>
        /// True once the device id has been set
        /// </summary>
        bool HasId { get; }

        /// <summary>
        /// The device id as ASCII text, null until set
        /// </summary>
        string DeviceId { get; }
    }

    /// <summary>
    /// The id is set once; later calls only compare against it. Ids must be exactly the configured
    /// length.
    /// </summary>
    public class DeviceIdFeature : IDeviceIdFeature
    {
        private readonly int _idLength;
        private readonly TaskCompletionSource<string> _tcs =
            new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);

        /// <summary>
        /// Creates the feature for ids of idLength bytes
        /// </summary>
        public DeviceIdFeature(int idLength)
        {
            _idLength = idLength;
        }

        /// <inheritdoc />
        public bool HasId { get; private set; }

        /// <inheritdoc />
        public string DeviceId { get; private set; }

        /// <summary>
        /// Sets the id from header bytes, or when already set tells whether the bytes are the same id.
        /// </summary>
        public bool TrySetDeviceId(ReadOnlyMemory<byte> deviceId)
        {
            if (deviceId.Length != _idLength) return false;
            return TrySetDeviceId(Encoding.ASCII.GetString(deviceId.Span));
        }

        /// <summary>
        /// Sets the id, or when already set tells whether it is the same id.
        /// </summary>
        public bool TrySetDeviceId(string deviceId)
        {
            if (deviceId == null || deviceId.Length != _idLength) return false;
            lock (_tcs)
            {
                if (HasId) return DeviceId == deviceId;
                DeviceId = deviceId;
                HasId = true;
            }
            _tcs.TrySetResult(deviceId);
            return true;
        }

        /// <summary>
        /// Completes with the id once it is set
        /// </summary>
        public Task<string> WaitForIdAsync() => _tcs.Task;
    }
}
