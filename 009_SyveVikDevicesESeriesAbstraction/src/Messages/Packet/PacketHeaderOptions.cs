/*
 * Packet header settings: the device id length, defaulting to 9, and a delegate that checks device
 * ids.
 */
using System;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Packet
{
    public class PacketHeaderOptions
    {
        public int PacketHeaderIdLength { get; set; } = 9;

        public Func<string, bool> DeviceIdValidator { get; set; }
    }
}
