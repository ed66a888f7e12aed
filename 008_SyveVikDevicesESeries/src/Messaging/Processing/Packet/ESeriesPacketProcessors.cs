using System.Buffers;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Exceptions;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using static SyveVik.Devices.ESeries.Messaging.Processing.Packet.ESeriesPacketFramer;

namespace SyveVik.Devices.ESeries.Messaging.Processing.Packet
{
    /// <summary>
    /// Packet header description from PacketHeaderOptions, for AddPacketHandler: a 2-byte length,
    /// the id, a 4-byte counter. A null DeviceIdValidator accepts every id.
    /// </summary>
    public class ESeriesPacketHeaderFactory : IESeriesPacketHeaderFactory
    {
        private readonly PacketHeaderOptions _options;

        /// <summary>
        /// Creates the factory from the configured header options
        /// </summary>
        public ESeriesPacketHeaderFactory(IOptions<PacketHeaderOptions> options)
        {
            _options = options.Value;
        }

        /// <inheritdoc />
        public int HeaderLength => 6 + _options.PacketHeaderIdLength;

        /// <inheritdoc />
        public int HeaderIdLength => _options.PacketHeaderIdLength;

        /// <inheritdoc />
        public bool IsIdValid(string deviceId) => _options.DeviceIdValidator?.Invoke(deviceId) ?? true;
    }
}
