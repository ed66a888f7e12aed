/*
 * Gives any routed message a ToJson extension that hands it to ESeriesRoutedMessageJsonWriter,
 * always passing true as the second argument.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json
{
    public static class ESeriesRoutedMessageJsonExtensions
    {
        public static string ToJson(this IESeriesRoutedMessage message)
        {
            return ESeriesRoutedMessageJsonWriter.ToJson(message, true);
        }
    }
}
