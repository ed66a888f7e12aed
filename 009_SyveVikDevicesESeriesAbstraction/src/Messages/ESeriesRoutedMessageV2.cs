/*
 * Defines the second routed-message format. It has the same server header and typed body as the
 * first, but uses a V2 header that also stores the device timestamp, and it adds a CRC field.
 * DeviceTimestamp has no storage of its own and reads and writes the header's UtcMs. The header
 * must therefore exist whenever the timestamp is touched, which the constructor and the
 * deserializing hook ensure. Clone and TryGetDateTimeOffset work as in the first format.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.Utility.Enumerations;

using ProtobufBind = System.Runtime.Serialization.DataContractAttribute;
using ProtoMember = System.Runtime.Serialization.DataMemberAttribute;
using ProtoIgnore = System.Runtime.Serialization.IgnoreDataMemberAttribute;

using ProtobufKnownType = System.Runtime.Serialization.KnownTypeAttribute;

namespace SyveVik.Devices.ESeries.Abstractions.Messages
{
    [ProtobufBind] [ProtobufKnownType(typeof(Enumerations.GenericEnum))] [ProtobufKnownType(typeof(Enumerations.InvalidMessageType))] [ProtobufKnownType(typeof(Enumerations.UnknownName))] [ProtobufKnownType(typeof(Headers.ESeriesServerHeader))] [ProtobufKnownType(typeof(Headers.ESeriesMessageHeaderV2))] [ProtobufKnownType(typeof(Body.ESeriesTypedMessage))]
    public class ESeriesRoutedMessageV2 : IESeriesRoutedMessage, ICloneable
    {
        [ProtoMember] public ESeriesServerHeader ServerHeader { get; set; }
        
        [ProtoMember] IESeriesMessageHeader IESeriesRoutedMessage.MessageHeader 
        { 
            get { return MessageHeader; } 
            // The cast means only an ESeriesMessageHeaderV2 or null can be assigned through the
            // interface; any other header type throws InvalidCastException.
            set { MessageHeader = (ESeriesMessageHeaderV2)value; }
        }

        [ProtoIgnore] public ESeriesMessageHeaderV2 MessageHeader { get; set; }

        /// <summary>
        /// The value goes straight to MessageHeader.UtcMs. Replacing the header therefore also
        /// replaces the timestamp, and a null header makes both accessors throw
        /// NullReferenceException.
        /// </summary>
        [ProtoMember] public ulong DeviceTimestamp { get => MessageHeader.UtcMs; set => MessageHeader.UtcMs = value; }
        [ProtoMember] public ESeriesTypedMessage TypedMessage { get; set; }

        /// <summary>
        /// A plain stored value that Clone copies as is. Nothing in this class computes or checks
        /// it.
        /// </summary>
        [ProtoMember] public ushort Crc { get; set; }

        public ESeriesRoutedMessageV2()
        {
            ServerHeader = new ESeriesServerHeader();
            MessageHeader = new ESeriesMessageHeaderV2();
            TypedMessage = ESeriesTypedMessage.Default;
        }

        /// <summary>
        /// The serializer runs no constructor, and DeviceTimestamp is read before the header, so
        /// a header must exist to take it; the deserialized header then replaces this one.
        /// </summary>
        [System.Runtime.Serialization.OnDeserializing]
        private void OnDeserializing(System.Runtime.Serialization.StreamingContext context) => MessageHeader = new ESeriesMessageHeaderV2();

        public static ESeriesRoutedMessageV2 Create<TMessageType>(TMessageType type)
            where TMessageType : Enumeration => new ESeriesRoutedMessageV2 { MessageHeader = { MessageType = type } };

        public object Clone()
        {
            // The initializer first writes DeviceTimestamp into the constructor's header. That
            // header is then replaced by the cloned one, so the copy's timestamp is whatever the
            // header's Clone carries.
            return new ESeriesRoutedMessageV2
            {
                DeviceTimestamp = this.DeviceTimestamp,
                MessageHeader = (ESeriesMessageHeaderV2)this.MessageHeader.Clone(),
                ServerHeader = (ESeriesServerHeader)this.ServerHeader.Clone(),
                TypedMessage = (ESeriesTypedMessage)this.TypedMessage.Clone(),
                Crc = this.Crc
            };
        }

        public bool TryGetDateTimeOffset(out DateTimeOffset dateTime, out TimeSpan startupOffset)
        {
            startupOffset = default;
            dateTime = DateTimeOffset.FromUnixTimeMilliseconds((long)DeviceTimestamp);
            // Same rule as the first format. For example, 1,700,000,000,000 returns true, while
            // 5,000 returns false with a startupOffset of 5 seconds.
            if (DeviceTimestamp >= 1000_000_000_000)
            {
                // It looks like we have a UTC timestamp
                return true;
            }
            else
            {
                // We're more likely to have a startup offset and not a timestamp.
                startupOffset = TimeSpan.FromMilliseconds(DeviceTimestamp);
                return false;
            }
        }

    }
}
