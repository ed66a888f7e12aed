using System;
using System.Buffers;
using System.Text;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.Utility.Pipelines.Framing;

namespace SyveVik.Devices.ESeries.Abstractions.Processing
{
    /// <summary>
    /// Reads one packet: header (length, device id, AES counter), then decrypts the body with the
    /// device's encryptor and the counter block the subclass builds. The element is the header and
    /// the plain body. Header.Length counts the body bytes that follow the header.
    /// </summary>
    public abstract class ESeriesPacketHeaderFrameReaderBase : FrameReader<(ESeriesPacketHeader, ReadOnlyMemory<byte>)>
    {
        /// <summary>
        /// Framing options: id length and encryptor factory
        /// </summary>
        protected readonly PacketFramingOptions _options;

        /// <summary>
        /// Creates the reader with its framing options
        /// </summary>
        protected ESeriesPacketHeaderFrameReaderBase(PacketFramingOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// The decrypting encryptor; when not set it is created from the options' factory for the
        /// first packet's device id.
        /// </summary>
        public IDeviceEncryptor Encryptor { get; set; }

        /// <summary>
        /// Builds the 16-byte AES counter block of the packet
        /// </summary>
        public abstract void PopulateCounterSpan(ref ESeriesPacketHeader header, in Span<byte> counterSpan);

        /// <summary>
        /// Reads the packet length; consumed is the number of bytes read
        /// </summary>
        public abstract bool ParsePacketLength(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header, out int consumed, out Exception ex);

        /// <summary>
        /// Reads the device id; consumed is the number of bytes read
        /// </summary>
        public abstract bool ParseDeviceId(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header, out int consumed, out Exception ex);

        /// <summary>
        /// Reads the AES counter; consumed is the number of bytes read
        /// </summary>
        public abstract bool ParseAesCounter(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header, out int consumed, out Exception ex);

        /// <inheritdoc />
        public override bool ReadFrame(ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed, out SequencePosition examined,
            ref (ESeriesPacketHeader, ReadOnlyMemory<byte>) element, out Exception ex)
        {
            ex = null;
            consumed = readableBuffer.Start;
            examined = readableBuffer.End;

            if (readableBuffer.Length < 6 + _options.DeviceIdLength) return false;

            try
            {
                ReadOnlySpan<byte> span = readableBuffer.IsSingleSegment ? readableBuffer.FirstSpan : readableBuffer.ToArray();
                var header = default(ESeriesPacketHeader);

                if (!ParsePacketLength(span, ref header, out var used, out ex)) return false;
                var offset = used;
                if (!ParseDeviceId(span.Slice(offset), ref header, out used, out ex)) return false;
                offset += used;
                if (!ParseAesCounter(span.Slice(offset), ref header, out used, out ex)) return false;
                offset += used;

                // Waits for the whole body
                if (span.Length - offset < header.Length) return false;

                Span<byte> counter = stackalloc byte[16];
                counter.Clear();
                PopulateCounterSpan(ref header, counter);

                Encryptor ??= _options.EncryptorFactory
                    .CreateDeviceEncryptorAsync(Encoding.ASCII.GetString(header.DeviceId.Span))
                    .GetAwaiter().GetResult();

                var body = new byte[header.Length];
                Encryptor.Decrypt(counter, span.Slice(offset, header.Length), body);

                element = (header, body);
                consumed = examined = readableBuffer.GetPosition(offset + header.Length);
                return true;
            }
            catch (Exception e)
            {
                ex = e;
                return false;
            }
        }
    }
}
