using System;
using System.Buffers;
using System.Text;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Abstractions.Processing
{
    /// <summary>
    /// Writes one packet: length, device id, AES counter, then the encrypted body. The subclass
    /// writes each part.
    /// </summary>
    public abstract class ESeriesPacketHeaderFrameWriterBase : FrameWriter<(ESeriesPacketHeader, ReadOnlyMemory<byte>)>
    {
        protected readonly PacketFramingOptions _options;

        protected ESeriesPacketHeaderFrameWriterBase(IOptions<PacketFramingOptions> options) : this(options.Value)
        {
        }

        protected ESeriesPacketHeaderFrameWriterBase(PacketFramingOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// The encrypting encryptor; when not set it is created from the options' factory for the
        /// device id of the first packet written.
        /// </summary>
        public IDeviceEncryptor Encryptor { get; set; }

        protected IDeviceEncryptor GetEncryptor(ReadOnlyMemory<byte> deviceId)
        {
            return Encryptor ??= _options.EncryptorFactory
                .CreateDeviceEncryptorAsync(Encoding.ASCII.GetString(deviceId.Span))
                .GetAwaiter().GetResult();
        }

        public abstract int WritePacketLength(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer, out Span<byte> payloadSlice);

        public abstract int WriteDeviceId(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer);

        public abstract int WriteAesCounter(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer);

        public abstract int WriteEncryptedBody(ref ReadOnlyMemory<byte> payload, in IBufferWriter<byte> writer);
    }
}
