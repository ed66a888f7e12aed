/*
 * Parses the fixed packet header on the reading side: a 2-byte little-endian length, a device id
 * of DeviceIdLength bytes, and a 4-byte little-endian counter. Each Parse method returns false
 * with nothing consumed when the span is too short, so the caller can wait for more bytes. The
 * first id parsed is latched and published through GetDeviceIdAsync, and every later header must
 * carry the same bytes. PopulateCounterSpan turns a parsed header into the 16-byte counter block.
 */
using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Threading.Channels;
using System.Threading.Tasks;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Exceptions;
using SyveVik.Devices.Cryptography.Device.CryptoAlgorithms.Aes;

namespace SyveVik.Devices.ESeries.Messaging.Processing.Packet
{
    public partial class ESeriesPacketFramer
    {
        public string DeviceId { get; set; }

        public class ESeriesPacketHeaderFrameReader : ESeriesPacketHeaderFrameReaderBase
        {
            private readonly IBufferWriter<byte> _upstreamWriter;
            private IDeviceEncryptorFactory _deviceEncryptorFactory => _options.EncryptorFactory;

            private IDeviceEncryptor _encryptor;
            private ReadOnlyMemory<byte> _deviceId;

            private bool _hasId;

            /// <summary>
            /// Completed once, by the first ParseDeviceId that has enough bytes. No creation
            /// options are passed, so awaiters of GetDeviceIdAsync may resume inline inside
            /// SetResult.
            /// </summary>
            private TaskCompletionSource<string> _tcs = new TaskCompletionSource<string>();

            public string DeviceId { get; private set; }

            public Task<string> GetDeviceIdAsync()
            {
                return _tcs.Task;
            }

            public ESeriesPacketHeaderFrameReader(PacketFramingOptions options, IBufferWriter<byte> upstreamWriter)
                : base(options)
            {
                _upstreamWriter = upstreamWriter;
            }

            public override void PopulateCounterSpan(ref ESeriesPacketHeader header, in Span<byte> counterSpan)
            {
                header.DeviceId.Span.CopyTo(counterSpan);
                // Written after the id copy, so bytes 12 to 15 always hold the counter: AesCtr
                // 0x01020304 becomes 01 02 03 04 here, though it arrived as 04 03 02 01.
                BinaryPrimitives.WriteUInt32BigEndian(counterSpan.Slice(12), header.AesCtr);
            }

            public override bool ParsePacketLength(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header,
                out int consumed, out Exception ex)
            {
                ex = null;
                consumed = 0;

                if (buffer.Length < 2) return false;

                // Example: bytes 0x10 0x00 give a length of 16.
                header.Length = BinaryPrimitives.ReadUInt16LittleEndian(buffer);
                consumed = 2;
                return true;
            }

            public override bool ParseDeviceId(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header,
                out int consumed, out Exception ex)
            {
                ex = null;
                var idLength = _options.DeviceIdLength;
                consumed = 0;

                if (buffer.Length < idLength) return false;

                // Only the first header sets the id, so it stays latched for the reader's
                // lifetime.
                if(!_hasId)
                {
                    // Device ID has not been set yet, so set it
                    var devId = new byte[idLength];
                    buffer.Slice(0, idLength).CopyTo(devId);

                    _deviceId = new ReadOnlyMemory<byte>(devId);

                    DeviceId = System.Text.Encoding.ASCII.GetString(devId);
                    _tcs.SetResult(DeviceId);

                    _hasId = true;
                }

                // Also true for the first header, whose bytes were just copied; a later header
                // with other id bytes throws instead of returning an error through ex.
                if (!buffer.Slice(0, idLength).SequenceEqual(_deviceId.Span))
                {
                    throw new Exception("Device ID has changed");
                }

                header.DeviceId = _deviceId;
                consumed = idLength;
                return true;
            }

            public override bool ParseAesCounter(in ReadOnlySpan<byte> buffer, ref ESeriesPacketHeader header,
                out int consumed, out Exception ex)
            {
                ex = null;
                consumed = 0;

                if (buffer.Length < 4) return false;

                consumed = 4;

                header.AesCtr = BinaryPrimitives.ReadUInt32LittleEndian(buffer);
                return true;
            }
        }
    }
}
