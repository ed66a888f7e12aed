/*
 * Defines the first routed-message format as a data contract with a server header, a V1 message
 * header, a device timestamp kept in its own field, and a typed body. The serializer reaches the
 * header only through the explicit interface property, which casts between the interface and the
 * concrete V1 header. Clone rebuilds the message from clones of each part. TryGetDateTimeOffset
 * decides whether the stored timestamp is wall-clock time or time since device startup.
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
    [ProtobufBind] [ProtobufKnownType(typeof(Enumerations.GenericEnum))] [ProtobufKnownType(typeof(Enumerations.InvalidMessageType))] [ProtobufKnownType(typeof(Enumerations.UnknownName))] [ProtobufKnownType(typeof(Headers.ESeriesServerHeader))] [ProtobufKnownType(typeof(Headers.ESeriesMessageHeaderV1))] [ProtobufKnownType(typeof(Body.ESeriesTypedMessage))]
    public class ESeriesRoutedMessageV1 : IESeriesRoutedMessage, ICloneable
    {
        [ProtoMember] public ESeriesServerHeader ServerHeader { get; set; }
        
        /// <summary>
        /// This is the member that gets serialized. Its setter casts, so assigning a header that is
        /// not an ESeriesMessageHeaderV1 throws InvalidCastException, while null passes through.
        /// </summary>
        [ProtoMember] IESeriesMessageHeader IESeriesRoutedMessage.MessageHeader 
        { 
            get { return MessageHeader; } 
            set { MessageHeader = (ESeriesMessageHeaderV1)value; }
        }

        /// <summary>
        /// Ignored by the serializer so the header is written only once, through the interface
        /// member above.
        /// </summary>
        [ProtoIgnore] public ESeriesMessageHeaderV1 MessageHeader { get; set; }
        
        [ProtoMember] public ulong DeviceTimestamp { get; set; }
        [ProtoMember] public ESeriesTypedMessage TypedMessage { get; set; }

        public ESeriesRoutedMessageV1()
        {
            ServerHeader = new ESeriesServerHeader();
            MessageHeader = new ESeriesMessageHeaderV1();
            TypedMessage = ESeriesTypedMessage.Default;
        }

        /// <summary>
        /// The nested initializer sets MessageType on the header the constructor already created,
        /// rather than replacing that header.
        /// </summary>
        public static ESeriesRoutedMessageV1 Create<TMessageType>(TMessageType type)
            where TMessageType : Enumeration => new ESeriesRoutedMessageV1 { MessageHeader = { MessageType = type } };

        /// <summary>
        /// Calls Clone on both headers and on the body, so a null part throws
        /// NullReferenceException.
        /// </summary>
        public object Clone()
        {
            return new ESeriesRoutedMessageV1
            {
                DeviceTimestamp = this.DeviceTimestamp,
                MessageHeader = (ESeriesMessageHeaderV1)this.MessageHeader.Clone(),
                ServerHeader = (ESeriesServerHeader)this.ServerHeader.Clone(),
                TypedMessage = (ESeriesTypedMessage)this.TypedMessage.Clone(),
            };
        }

        public bool TryGetDateTimeOffset(out DateTimeOffset dateTime, out TimeSpan startupOffset)
        {
            startupOffset = default;
            dateTime = DateTimeOffset.FromUnixTimeMilliseconds((long)DeviceTimestamp);
            // The threshold is 10^12 ms, roughly 31.7 years after the Unix epoch. For example,
            // 1,700,000,000,000 returns true, while 90,000 returns false with startupOffset set to
            // 90 seconds. dateTime is set in both cases, and values beyond the DateTimeOffset
            // range make FromUnixTimeMilliseconds throw before this check.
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
