/*
 * Base class for asynchronous handlers that filter their messages. Handle first asks the
 * subclass's Handles predicate and runs HandleMessage only when it returns true. Messages it does
 * not match get a default ValueTask, which is already complete.
 */
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    public abstract class ESeriesRoutedMessageAsyncHandlerBase : IESeriesRoutedMessageAsyncHandler
    {
        protected ESeriesRoutedMessageAsyncHandlerBase(
            ILogger logger)
        {
            Logger = logger;
        }

        protected ILogger Logger { get; }

        protected abstract bool Handles(
            IESeriesRoutedMessage message,
            object context = null);

        protected abstract ValueTask HandleMessage(
            IESeriesRoutedMessage message,
            object context = null);

        public ValueTask Handle(
            IESeriesRoutedMessage message,
            object context = null)
        {
            return Handles(message, context)
                ? HandleMessage(message, context)
                : default;
        }
    }
}
