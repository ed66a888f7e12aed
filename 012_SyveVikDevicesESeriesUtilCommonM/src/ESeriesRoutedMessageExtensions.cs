/*
 * Helpers for routed messages that set the header message type in place, build a V2
 * acknowledgement for a received message, and check whether a response is the V2 acknowledgement
 * of a sent message. CreateV2Ack and IsV2AckFor work as a pair: the ack body puts the sequence
 * number in a map under the Index key, and IsV2AckFor compares that number with the sent header.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Util.CommonMessages;
using SyveVik.Devices.Utility.Enumerations;
using System;
using System.Runtime.CompilerServices;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public static class ESeriesRoutedMessageExtensions
    {
        /// <summary>
        /// Changes the header of the given message and returns that same instance, so calls can be
        /// chained.
        /// </summary>
        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        public static IESeriesRoutedMessage SetMessageType<T>(this IESeriesRoutedMessage message, T messageType) where T: Enumeration, new()
        {
            message.MessageHeader.MessageType = messageType;
            return message;
        }

        /// <summary>
        /// Creates a V2 ACK for the supplied v2 message
        /// </summary>
        public static IESeriesRoutedMessage? CreateV2Ack(this IESeriesRoutedMessage message, bool positiveAck)
        {
            // Stays null, and null is returned, when the message is not V2 or the factory is not
            // set to version 2.
            IESeriesRoutedMessage? ack = null;
            if(message is ESeriesRoutedMessageV2 msg && ESeriesRoutedMessageFactory.Version == 2)
            {
                // need the message factory to setup the preambles for us
                if(ESeriesRoutedMessageFactory.Create() is not ESeriesRoutedMessageV2 ackV2) throw new Exception("Could not create v2 ack");

                // prepare the new message ack message as a clone of the received message
                ackV2.MessageHeader = (ESeriesMessageHeaderV2)msg.MessageHeader.Clone();
                ackV2.MessageHeader.PayloadLength = 0;
                ackV2.MessageHeader.UtcMs = 0;
                ackV2.MessageHeader.MessageType = positiveAck ? MessageType.Ack : MessageType.Nack;
                ackV2.MessageHeader.Flags = 0;
                // The body is a map keyed Index whose value is the received sequence number as a
                // uint8, which is exactly the shape IsV2AckFor checks.
                ackV2.TypedMessage = new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(MessageMapKey.Index, new ESeriesTypedMessage(MessageValueType.Uint8, new ESeriesUInt8(msg.MessageHeader.SequenceNumber))));
                ack = ackV2;
            }
            return ack;
        }

        /// <summary>
        /// Returns true only when both messages are V2, the sent one requested acknowledgement, the
        /// response is Ack or Nack, its addressing matches and its body echoes the sent sequence
        /// number; goodAck is then true for Ack and false for Nack, and it stays false whenever the
        /// method returns false.
        /// </summary>
        public static bool IsV2AckFor(this IESeriesRoutedMessage rsp, IESeriesRoutedMessage? sent, out bool goodAck)
        {
            goodAck = false;
            if (sent is not ESeriesRoutedMessageV2 sentV2 || rsp is not ESeriesRoutedMessageV2 rspv2) return false;
            if (!sentV2.MessageHeader.Flags.HasFlag(MessageFlags.Acknowledge)) return false;
            if (rspv2.MessageHeader.MessageType != MessageType.Ack && rspv2.MessageHeader.MessageType != MessageType.Nack) return false;
            // the target should be the original source or default, and so should the instance...
            var s = sentV2.MessageHeader; var r = rspv2.MessageHeader;
            if (!IsMatchOrDefault(s.Interface, r.Interface)) return false;
            if (!IsMatchOrDefault(s.Class, r.Class)) return false;
            if (!IsMatchOrDefault(s.ClassInstance, r.ClassInstance)) return false;
            if (!IsMatchOrDefault(s.LocationPrefix, r.LocationPrefix)) return false;
            if (!IsMatchOrDefault(s.LocationNumber, r.LocationNumber)) return false;
            if (!IsMatchOrDefault(s.Component, r.Component)) return false;
            if (!IsMatchOrDefault(s.Instance, r.Instance)) return false;

            // message body must carry the original sequence number
            if (!(rspv2.TypedMessage.Message.Is<ESeriesMap>(out var msgBody) && msgBody.KeyIs(MessageMapKey.Index) && msgBody.Message.Is<ESeriesUInt8>(out var seqnum) && seqnum.Value == s.SequenceNumber)) return false;

            goodAck = rspv2.MessageHeader.MessageType == MessageType.Ack;
            return true;
        }

        /// <summary>
        /// A sent value of 254 or 255 accepts any response value; for example, a sent Class Id of
        /// 255 with a response Class Id of 7 matches, while a sent 3 with a response 7 does not.
        /// </summary>
        private static bool IsMatchOrDefault(Enumeration a, Enumeration b) => a == b || a.Id == 254 || a.Id == 255;
        private static bool IsMatchOrDefault(int a, int b) => a == b || a == 254 || a == 255;
    }
}
