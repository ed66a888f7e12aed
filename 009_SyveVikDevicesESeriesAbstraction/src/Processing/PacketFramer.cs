/*
 * Frame adapter that takes the fixed packet header off the front of a byte sequence and checks the
 * device id in it. The constructor sizes the header from the configured id length and chains
 * encryptor creation to the completion of DeviceIdFeature.WaitForIdAsync. ProcessSequence copies
 * multi-segment input into one pooled block, parses the header and hands the id to
 * DeviceIdFeature. It then runs the configured validator. Failures are stored in the shared result
 * rather than thrown, and success consumes exactly the header bytes.
 */
using System;
using System.Buffers;
using System.Threading.Tasks;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Abstractions.Processing
{
    public abstract class PacketFramer : FrameAdapter
    {
        protected ReadOnlyMemory<byte> _deviceIdBytes;
        protected bool _hasDeviceId;
        protected string _deviceId;

        private readonly PacketFramingOptions _options;
        private readonly int _headerLength;
        /// <summary>
        /// Completes with an encryptor built by the configured factory from the id that
        /// WaitForIdAsync produced. If that wait faults, reading t.Result throws and this task
        /// faults too.
        /// </summary>
        private Task<Cryptography.Device.Encryption.IDeviceEncryptor> _encryptorTask;

        protected PacketFramer(IOptions<PacketFramingOptions> options) : base(true)
        {
            _options = options.Value;
            // 2 length bytes + id + 4 counter bytes, e.g. 15 for a 9-byte id.
            _headerLength = 6 + _options.DeviceIdLength;

            DeviceIdFeature = new DeviceIdFeature(_options.DeviceIdLength);
            PacketHeaderCounterFeature = default;
            _encryptorTask = DeviceIdFeature
                .WaitForIdAsync()
                .ContinueWith(async t => await _options.EncryptorFactory.CreateDeviceEncryptorAsync(t.Result))
                .Unwrap();

            PacketHeaderCounterFeature.InitializeDownstreamCounter();
        }

        public string DeviceId { get; private set; }

        protected bool HasDeviceId { get; set; }

        protected bool HasEncyptor { get; set; }

        public DeviceIdFeature DeviceIdFeature { get; set; }
        public PacketHeaderCounterFeature PacketHeaderCounterFeature { get; set; }

        protected virtual bool TryValidateDeviceId(ref ESeriesPacketHeader header)
        {
            return DeviceIdFeature.TrySetDeviceId(header.DeviceId);
        }

        public override ValueTask<FrameProcessResult> ProcessSequence(in ReadOnlySequence<byte> readableBuffer, IBufferWriter<byte> writer)
        {
            Reset();

            if (!_frameOperation.TryOwnAndReset())
            {
                throw new Exception();
            }

            IMemoryOwner<byte> memOwner = null;
            // Too few bytes for a header reports an incomplete frame without setting Consumed or
            // Examined here.
            if (readableBuffer.Length < _headerLength)
            {
                _result.FrameComplete = false;
                _frameOperation.TrySetResult(_result);
                return _frameOperation.ValueTaskOfT;
            }

            var memBuffer = default(ReadOnlyMemory<byte>);
            // A single segment is read in place. Otherwise every segment is copied into a pooled
            // block so the header can be parsed from one contiguous span.
            if (readableBuffer.IsSingleSegment)
            {
                memBuffer = readableBuffer.First;
            }
            else
            {
                var size = (int) readableBuffer.Length;
                memOwner = MemoryPool<byte>.Shared.Rent(size);
                var tailBuffer = memOwner.Memory;
                foreach (var segment in readableBuffer)
                {
                    segment.CopyTo(tailBuffer);
                    tailBuffer = tailBuffer.Slice(segment.Length);
                }

                // Rent may return a larger block than requested, so the slice trims it to the real
                // data length.
                memBuffer = memOwner.Memory.Slice(0, size);
            }

            try
            {
                var packetHeader = default(ESeriesPacketHeader);
                // used is either -1 or the header length. The parsed header is not kept after this
                // block.
                var used = ESeriesPacketHeader.TryReadPacketHeader(memBuffer.Span, out packetHeader, _options.DeviceIdLength);
                if (used == -1)
                {
                    throw new Exception("Failed to read packet header from pipe sequence");
                }

                if (!TryValidateDeviceId(ref packetHeader))
                {
                    throw new Exception("Failed to parse Device Id");
                }

                // The validator returns an exception instead of throwing it. A non-null result is
                // thrown here so the catch below records it like the other failures.
                var ex = _options.DeviceIdValidator.ValidateDeviceId(DeviceIdFeature.DeviceId);
                if (ex is not null)
                {
                    throw ex;
                }
            }
            catch (Exception exception)
            {
                // Callers see the failure through FrameProcessResult.Exception with FrameComplete
                // false, not as a thrown exception.
                _result.Exception = exception;
                _result.FrameComplete = false;
                _frameOperation.TrySetResult(_result);
                return _frameOperation.ValueTaskOfT;
            }
            finally
            {
                // Returns the pooled block on every path, including the return from the catch.
                // TryReadPacketHeader has already copied the id out by then.
                memOwner?.Dispose();
            }

            var arrangedPosition = _headerLength;
            // Both positions point just past the header, so the bytes after it remain in the
            // sequence.
            _result.Examined = _result.Consumed = readableBuffer.GetPosition(arrangedPosition, readableBuffer.Start);
            _result.FrameComplete = true;
            _frameOperation.TrySetResult(_result);
            return _frameOperation.ValueTaskOfT;
        }
    }
}
