/*
 * Adds an idle timeout around the rest of a device application. A ConnectionTimer is created per
 * connection and fed by received messages, transmitted messages and heartbeats, with the timer
 * handed back to each callback as its state object. The timer is started before the middleware
 * runs and ended in a finally block whatever the outcome. When it fires, ConnectionTimedOut aborts
 * a connection that has no errors yet, and otherwise only logs which middlewares are still active.
 */
using System;
using System.IO.Pipelines;
using System.Linq;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Packet.Features;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Connections.Features;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class ConnectionTimeoutDeviceApplicationExtensions
	{
		public static DeviceApplicationBuilder AddConnectionTimeout(
			this DeviceApplicationBuilder builder,
			TimeSpan timeout)
		{
			return builder.Invoke(async (transport, middleware) =>
			{
				ConnectionTimer connectionTimer =
					new ConnectionTimer(
						timeout,
						ConnectionTimedOut,
						transport);

				connectionTimer.ConnectionStarted();
				transport
					.OnReceived(OnMessageReceived, connectionTimer)
					.OnTransmit(OnMessageTransmit, connectionTimer);
				// ConnectionTimedOut reads the timer back through this key to put its IdleTimeout
				// into the abort message.
				transport.Items.Add("ConnectionTimer", connectionTimer);
				transport.Features.Get<IConnectionHeartbeatFeature>()
					.OnHeartbeat(OnHeartbeat, connectionTimer);

				try
				{
					await middleware(transport);
				}
				finally
				{
					connectionTimer.ConnectionEnded();
				}
			});
		}

		internal static void ConnectionTimedOut(ConnectionContext context)
		{
			var errorFeature = context.Features.Get<IConnectionErrorsFeature>();
			// A missing errors feature or any recorded error sends control to the else branch,
			// which does not abort again but logs the device id, connection id and active
			// middlewares as single-line JSON.
			if (errorFeature != null && !errorFeature.Errors.Any())
			{
				context.AbortAndSetError(
					new ConnectionAbortedException(
						context,
						$"Connection was idle for {((ConnectionTimer) context.Items["ConnectionTimer"]).IdleTimeout}"));
			}
			else
			{
				var deviceId = context.Features.Get<IDeviceIdFeature>().DeviceId;
				var connectionId = context.ConnectionId;
				var activeMiddlewares = context.Features.Get<IMiddlewareTaskTrackerFeature>()
					.ActiveMiddlewares;

				var connInfo = new
				{
					deviceId,
					connectionId,
					activeMiddlewares
				};

				context.Logger.LogWarning("Timed-out connection is still open. Details : " +
				                          JsonConvert.SerializeObject(connInfo, Formatting.None));
			}
		}

		internal static void OnMessageReceived(object o, IESeriesRoutedMessage message)
		{
			var timer = (ConnectionTimer) o;

			timer.Receive();
		}

		internal static void OnMessageTransmit(
			object o,
			IESeriesRoutedMessage message)
		{
			var timer = (ConnectionTimer) o;

			timer.Transmit();
		}

		internal static void OnHeartbeat(object o)
		{
			var timer = (ConnectionTimer) o;

			timer.Tick();
		}
	}
}
