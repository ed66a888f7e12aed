/*
 * Classifies a routed message by the type id in its header, with one predicate per message type.
 * Each method walks message, header and type with null-conditional access and yields false when
 * any of them is null, so a null message or one without a header needs no prior check. The result
 * depends on the header type id alone, never on the message body.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Enumerations.Default;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public static class MessageValidationExtensions
    {
        public static bool IsDiagnostic(this IESeriesRoutedMessage message)
        {
            // IdEquals compares the ids of the two enumeration values; every method below has this
            // same shape and differs only in the MessageType value it compares against.
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Diagnostic) ?? false;
        }

        public static bool IsError(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Error) ?? false;
        }

        public static bool IsLocation(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Location) ?? false;
        }

        /// <summary>
        /// True only when the header's type id equals the Wildcard value itself; this check does
        /// not match messages of other types.
        /// </summary>
        public static bool IsWildcard(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Wildcard) ?? false;
        }

        public static bool IsNA(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Na) ?? false;
        }

        public static bool IsCommand(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Command) ?? false;
        }

        public static bool IsResponse(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Response) ?? false;
        }

        public static bool IsFota(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Fota) ?? false;
        }

        /// <summary>
        /// Looks only at the header type, so it does not tell which request an ack answers;
        /// matching an ack to its request takes the checks that MessageUtil builds.
        /// </summary>
        public static bool IsAck(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Ack) ?? false;
        }

        /// <summary>
        /// Like IsAck, this looks only at the header type, not at which request was refused.
        /// </summary>
        public static bool IsNack(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Nack) ?? false;
        }

        public static bool IsAlert(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Alert) ?? false;
        }

        public static bool IsConfiguration(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.Configuration) ?? false;
        }

        public static bool IsSensorChange(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.SensorChange) ?? false;
        }

        public static bool IsSensorStatus(this IESeriesRoutedMessage message)
        {
            return message?.MessageHeader?.MessageType?.IdEquals(SyveVik.Devices.ESeries.Enumerations.Default.MessageType.SensorStatus) ?? false;
        }
    }
}
