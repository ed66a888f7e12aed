using System.Diagnostics;
using System.Threading;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features
{
    /// <summary>
    /// The AES-CTR counters of a packet connection: the last counter received from the device and
    /// the next counter to send to it.
    /// </summary>
    public struct PacketHeaderCounterFeature
    {
        /// <summary>
        /// Counter of the last packet received
        /// </summary>
        public uint UpstreamCounter { get; set; }

        /// <summary>
        /// Counter of the next packet sent
        /// </summary>
        public uint DownstreamCounter { get; set; }

        /// <summary>
        /// Seeds the downstream counter from the stopwatch, as the packet writer does (0..32766).
        /// </summary>
        public void InitializeDownstreamCounter()
        {
            DownstreamCounter = (uint)(Stopwatch.GetTimestamp() % 32767);
        }
    }
}
