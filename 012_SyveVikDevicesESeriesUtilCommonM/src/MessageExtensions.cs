/*
 * Tests whether a routed message is an ack or nack whose body is a map keyed by a given
 * enumeration value.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Extensions;

namespace SyveVik.Devices.ESeries.Util.CommonMessages
{
    public static class MessageExtensions
    {
        /// <summary>
        /// The checks short-circuit left to right: the body is inspected only after the ack test
        /// passes, and a body that is not a map yields false.
        /// </summary>
        public static bool IsAckFor(this IESeriesRoutedMessage message, Utility.Enumerations.Enumeration e)
        {
            return message.IsAck() && message.BodyIs(out ESeriesMap map) && map.KeyIs(e);
        }
        
        public static bool IsNackFor(this IESeriesRoutedMessage message, Utility.Enumerations.Enumeration e)
        {
            return message.IsNack() && message.BodyIs(out ESeriesMap map) && map.KeyIs(e);
        }
    }
}
