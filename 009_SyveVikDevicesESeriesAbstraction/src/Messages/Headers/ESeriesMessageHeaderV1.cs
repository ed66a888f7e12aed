using System;
using System.Buffers.Binary;
using System.Runtime.Serialization;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// Version 1 routing header, 11 bytes on the wire (layout decided for this library, in the
    /// order of the CMsg text): version (1), flags, location prefix, location number, component,
    /// instance, interface, class, message type (one byte each), payload length (2, little-endian).
    /// Enumerations read from bytes are <see cref="UnknownName"/> values until resolved.
    /// </summary>
    [DataContract]
    public class ESeriesMessageHeaderV1 : IESeriesMessageHeader, ICloneable
    {
        /// <summary>
        /// Size of the header on the wire.
        /// </summary>
        public const int Size = 11;

        /// <summary>
        /// Schema version written in the first byte.
        /// </summary>
        public const byte Version = 1;

        /// <inheritdoc />
        [DataMember] public MessageFlags Flags { get; set; }
        /// <inheritdoc />
        [DataMember] public Enumeration LocationPrefix { get; set; } = GenericEnum.NA;
        /// <inheritdoc />
        [DataMember] public byte LocationNumber { get; set; }
        /// <inheritdoc />
        [DataMember] public Enumeration Component { get; set; } = GenericEnum.NA;
        /// <inheritdoc />
        [DataMember] public byte Instance { get; set; }
        /// <inheritdoc />
        [DataMember] public Enumeration Interface { get; set; } = GenericEnum.NA;
        /// <inheritdoc />
        [DataMember] public Enumeration Class { get; set; } = GenericEnum.NA;
        /// <inheritdoc />
        [DataMember] public Enumeration MessageType { get; set; } = GenericEnum.NA;
        /// <inheritdoc />
        [DataMember] public ushort PayloadLength { get; set; }

        /// <inheritdoc />
        public void Read(ReadOnlySpan<byte> buffer)
        {
            Flags = (MessageFlags)buffer[1];
            LocationPrefix = UnknownName.FromValue(buffer[2]);
            LocationNumber = buffer[3];
            Component = UnknownName.FromValue(buffer[4]);
            Instance = buffer[5];
            Interface = UnknownName.FromValue(buffer[6]);
            Class = UnknownName.FromValue(buffer[7]);
            MessageType = UnknownName.FromValue(buffer[8]);
            PayloadLength = BinaryPrimitives.ReadUInt16LittleEndian(buffer.Slice(9));
        }

        /// <inheritdoc />
        public void Write(ref Span<byte> buffer)
        {
            buffer[0] = Version;
            buffer[1] = (byte)Flags;
            buffer[2] = (byte)LocationPrefix.Id;
            buffer[3] = LocationNumber;
            buffer[4] = (byte)Component.Id;
            buffer[5] = Instance;
            buffer[6] = (byte)Interface.Id;
            buffer[7] = (byte)Class.Id;
            buffer[8] = (byte)MessageType.Id;
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.Slice(9), PayloadLength);
        }

        /// <summary>
        /// A copy of the header; the enumeration values are shared.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }
}
