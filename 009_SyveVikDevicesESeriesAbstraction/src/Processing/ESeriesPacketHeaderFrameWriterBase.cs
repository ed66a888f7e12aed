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
        /// <summary>
        /// Framing options: id length and encryptor factory
        /// </summary>
        protected readonly PacketFramingOptions _options;

        /// <summary>
        /// Creates the writer with its framing options
        /// </summary>
        protected ESeriesPacketHeaderFrameWriterBase(IOptions<PacketFramingOptions> options) : this(options.Value)
        {
        }

        /// <summary>
        /// Creates the writer with its framing options
        /// </summary>
        protected ESeriesPacketHeaderFrameWriterBase(PacketFramingOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// The encrypting encryptor; when not set it is created from the options' factory for the
        /// device id of the first packet written.
        /// </summary>
        public IDeviceEncryptor Encryptor { get; set; }

        /// <summary>
        /// The encryptor, created for deviceId when not set yet
        /// </summary>
        protected IDeviceEncryptor GetEncryptor(ReadOnlyMemory<byte> deviceId)
        {
            return Encryptor ??= _options.EncryptorFactory
                .CreateDeviceEncryptorAsync(Encoding.ASCII.GetString(deviceId.Span))
                .GetAwaiter().GetResult();
        }

        /// <summary>
        /// Writes the packet length; returns the bytes written
        /// </summary>
        public abstract int WritePacketLength(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer, out Span<byte> payloadSlice);

        /// <summary>
        /// Writes the device id; returns the bytes written
        /// </summary>
        public abstract int WriteDeviceId(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer);

        /// <summary>
        /// Writes the AES counter; returns the bytes written
        /// </summary>
        public abstract int WriteAesCounter(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer);

        /// <summary>
        /// Writes the encrypted body; returns the bytes written
        /// </summary>
        public abstract int WriteEncryptedBody(ref ReadOnlyMemory<byte> payload, in IBufferWriter<byte> writer);
    }
}
