/*
 * Runs the registered default message handlers over a connection's receive channel, one message at
 * a time, until the channel is completed.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages.Processing;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Connections.Features;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class DefaultESeriesRoutedMessageHandlerProcessingMiddleware
	{
		public static IParallelApplicationBuilder ProcessDefaultHandlers(
			this IParallelApplicationBuilder appBuilder)
		{
			return appBuilder.Run(async transport =>
			{
				using (transport.MiddlewareTrace(nameof(ProcessDefaultHandlers)))
				{
					using (transport.TaskTrace("Default Handlers"))
					{
						var services = transport.Features.Get<IServiceProvider>();
						var handlers =
							services.GetRequiredService<IESeriesMessageHandlers>();

						while (await transport.ReceiveChannel.WaitToReadAsync())
						{
							// TryRead can come back empty after WaitToReadAsync returned true, and
							// then the loop simply waits again; the loop ends once the channel is
							// completed and drained.
							if (transport.ReceiveChannel.TryRead(out var msg))
							{
								await handlers.HandleAsync(msg!, transport);
							}
						}

						transport.Logger.LogTrace($"Process Default Handler exited");
					}
				}
			});
		}
	}
}
