using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Messages.Default.Extensions
{
    public static partial class ESeriesMessageValidationExtensions
    {
        /// <summary>
        /// True when <paramref name="message"/> is a <typeparamref name="T"/>; false for null.
        /// </summary>
        public static bool Is<T>(this ESeriesMessage message, out T item) where T : ESeriesMessage
        {
            if (message is T value)
            {
                item = value;
                return true;
            }

            item = default;
            return false;
        }
    }
}
