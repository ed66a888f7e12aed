/*
 * Sends each routed message to every injected synchronous handler in order, then awaits each
 * asynchronous handler one at a time, passing the same context to all of them. A single try block
 * wraps both loops. An exception from any handler therefore skips every handler after it,
 * including all the async ones if a sync handler fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Processing
{
    public class ESeriesMessageHandler : IESeriesMessageHandlers
    {
        private readonly ILogger<ESeriesMessageHandler> _logger;

        public ESeriesMessageHandler(
            IEnumerable<IESeriesRoutedMessageHandler> handlers, 
            IEnumerable<IESeriesRoutedMessageAsyncHandler> asyncHandlers,
            ILogger<ESeriesMessageHandler> logger)
        {
            _logger = logger;
            Handlers = handlers;
            AsyncHandlers = asyncHandlers;
        }

        public IEnumerable<IESeriesRoutedMessageHandler> Handlers { get; }

        public IEnumerable<IESeriesRoutedMessageAsyncHandler> AsyncHandlers { get; }

        public async ValueTask HandleAsync(IESeriesRoutedMessage message, object context = null)
        {
            try
            {
                foreach (var handler in Handlers)
                {
                    handler.Handle(message, context);
                }

                foreach (var handler in AsyncHandlers)
                {
                    await handler.Handle(message, context);
                }
            }
            catch (Exception e)
            {
                // The exception is logged and not rethrown, so HandleAsync completes normally even
                // when a handler failed.
                _logger.LogError(e, "Failure in message handler");
            }
        }
    }
}
