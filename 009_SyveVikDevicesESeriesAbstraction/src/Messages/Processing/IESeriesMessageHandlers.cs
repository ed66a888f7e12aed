using System.Collections.Generic;
using System.Threading.Tasks;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    /// <summary>
    /// Runs the registered handlers on a routed message.
    /// </summary>
    public interface IESeriesMessageHandlers
    {
        /// <summary>
        /// The synchronous handlers.
        /// </summary>
        IEnumerable<IESeriesRoutedMessageHandler> Handlers { get; }

        /// <summary>
        /// The asynchronous handlers.
        /// </summary>
        IEnumerable<IESeriesRoutedMessageAsyncHandler> AsyncHandlers { get; }

        /// <summary>
        /// Hands <paramref name="message"/> to every handler.
        /// </summary>
        ValueTask HandleAsync(IESeriesRoutedMessage message, object context = null);
    }

    /// <summary>
    /// Handles routed messages asynchronously.
    /// </summary>
    public interface IESeriesRoutedMessageAsyncHandler
    {
        /// <summary>
        /// Handles <paramref name="message"/>.
        /// </summary>
        ValueTask Handle(IESeriesRoutedMessage message, object context = null);
    }

    /// <summary>
    /// Turns a message value into text.
    /// </summary>
    public interface IESeriesMessageTransform
    {
        /// <summary>
        /// True when the transform applies to <paramref name="message"/>.
        /// </summary>
        bool WillAccept(ESeriesMessage message);

        /// <summary>
        /// The text form of <paramref name="message"/>.
        /// </summary>
        string ApplyTransform(ESeriesMessage message);
    }
}
