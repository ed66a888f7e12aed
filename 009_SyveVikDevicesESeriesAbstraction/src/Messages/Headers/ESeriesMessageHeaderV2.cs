using System;
using System.Buffers.Binary;
using System.Runtime.Serialization;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.Utility.Enumerations;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Headers
{
    /// <summary>
    /// Version 2 routing header, 21 bytes on the wire (layout decided for this library): version
    /// (2), flags, location prefix, location number, component, instance, interface, class, class
    /// instance, message type, sequence number (one byte each), payload length (2), UTC
    /// milliseconds (8), all little-endian. The segmentation header (when segmented), the typed
    /// body and the CRC-16 follow. Not derived from <see cref="ESeriesMessageHeaderV1"/>.
    /// </summary>
    [DataContract]
    public class ESeriesMessageHeaderV2 : IESeriesMessageHeader, ICloneable
    {
        /// <summary>
        /// Size of the header on the wire.
        /// </summary>
        public const int Size = 21;

        /// <summary>
        /// Schema version written in the first byte.
        /// </summary>
        public const byte Version = 2;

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

        /// <summary>
        /// Instance of the class within the device.
        /// </summary>
        [DataMember] public byte ClassInstance { get; set; }

        /// <inheritdoc />
        [DataMember] public Enumeration MessageType { get; set; } = GenericEnum.NA;

        /// <summary>
        /// Sequence number the writer gives each frame; an ack carries it back.
        /// </summary>
        [DataMember] public byte SequenceNumber { get; set; }

        /// <inheritdoc />
        [DataMember] public ushort PayloadLength { get; set; }

        /// <summary>
        /// The device timestamp in milliseconds.
        /// </summary>
        [DataMember] public ulong UtcMs { get; set; }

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
            ClassInstance = buffer[8];
            MessageType = UnknownName.FromValue(buffer[9]);
            SequenceNumber = buffer[10];
            PayloadLength = BinaryPrimitives.ReadUInt16LittleEndian(buffer.Slice(11));
            UtcMs = BinaryPrimitives.ReadUInt64LittleEndian(buffer.Slice(13));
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
            buffer[8] = ClassInstance;
            buffer[9] = (byte)MessageType.Id;
            buffer[10] = SequenceNumber;
            BinaryPrimitives.WriteUInt16LittleEndian(buffer.Slice(11), PayloadLength);
            BinaryPrimitives.WriteUInt64LittleEndian(buffer.Slice(13), UtcMs);
        }

        /// <summary>
        /// A copy of the header; the enumeration values are shared.
        /// </summary>
        public object Clone() => MemberwiseClone();
    }
}
