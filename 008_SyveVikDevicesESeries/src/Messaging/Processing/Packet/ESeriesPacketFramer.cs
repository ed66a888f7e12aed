using System;
using System.Buffers;
using System.Buffers.Binary;
using System.Diagnostics;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Options;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Exceptions;
using SyveVik.Devices.Utility.Binary;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Messaging.Processing.Packet
{
    public partial class ESeriesPacketFramer
    {
        /// <summary>
        /// Writer half of the header framer for packets going to the device.
        /// </summary>
        public class ESeriesPacketHeaderFrameWriter : ESeriesPacketHeaderFrameWriterBase
        {
            private uint _downstreamAesCounter;

            public ESeriesPacketHeaderFrameWriter(IOptions<PacketFramingOptions> options)
                : base(options)
            {
                // Seeds the downstream counter from the stopwatch timestamp, giving a start value
                // in 0..32766 instead of always zero.
                _downstreamAesCounter = (uint)(Stopwatch.GetTimestamp() % 32767);
            }

            /// <summary>
            /// This overload leaves the downstream counter at zero, unlike the IOptions overload,
            /// which seeds it from the clock.
            /// </summary>
            public ESeriesPacketHeaderFrameWriter(PacketFramingOptions options)
                : base(options)
            {
                
            }

            public override int WriteFrame(
                (ESeriesPacketHeader, ReadOnlyMemory<byte>) element,
                IBufferWriter<byte> writer)
            {
                return default;
            }

            public override int WritePacketLength(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer,
                out Span<byte> payloadSlice)
            {
                throw new NotImplementedException();
            }

            public override int WriteDeviceId(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer)
            {
                throw new NotImplementedException();
            }

            public override int WriteAesCounter(ref ESeriesPacketHeader message, in IBufferWriter<byte> writer)
            {
                throw new NotImplementedException();
            }

            public override int WriteEncryptedBody(ref ReadOnlyMemory<byte> payload, in IBufferWriter<byte> writer)
            {
                throw new NotImplementedException();
            }
        }
    }
}
