using System.Buffers;
using System.Buffers.Binary;
using System.Runtime.CompilerServices;
using System.Security.Cryptography;
using SyveVik.Devices.Cryptography.Device.Encryption;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet;
using SyveVik.Devices.ESeries.Abstractions.Processing;
using SyveVik.Devices.ESeries.Exceptions;
using Microsoft.Extensions.Logging;
using static SyveVik.Devices.ESeries.Messaging.Processing.Packet.ESeriesPacketFramer;

namespace SyveVik.Devices.ESeries.Messaging.Processing.Packet
{
}
