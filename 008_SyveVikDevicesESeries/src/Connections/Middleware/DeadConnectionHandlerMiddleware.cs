/*
 * Gives a new connection a fixed time to send its first bytes before the rest of the pipeline
 * runs. A single read is awaited with a token that is cancelled after timeout. If the read returns
 * data, nothing is consumed and next is called; otherwise the connection is aborted with an error.
 */
using System;
using System.Threading;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Builders;
using SyveVik.Devices.Abstractions.Connections.Exceptions;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class DeadConnectionHandlerMiddleware
	{
		public static IConnectionMiddlewareBuilder DeadConnectionTimeout(
			this IConnectionMiddlewareBuilder builder,
			TimeSpan timeout)
		{
			return builder.Use(next =>
			{
				return async context =>
				{
					ConnectionAbortedException? error = null;
					using (var cts = new CancellationTokenSource(timeout))
					{
						try
						{
							var input = context.Transport.Input;
							var readResult = await input.ReadAsync(cts.Token);

							// A canceled or completed read with an empty buffer means the peer
							// closed without sending anything.
							if ((readResult.IsCanceled || readResult.IsCompleted) &&
							    readResult.Buffer.IsEmpty)
							{
								throw new NoDataReceivedException(context);
							}

							// Consuming up to Start removes nothing, so next reads the same bytes.
							input.AdvanceTo(readResult.Buffer.Start);
						}
						catch (NoDataReceivedException ndre)
						{
							// Reported with no logging and no summary, so connections that never
							// send data produce no connection summary.
							error = (ConnectionAbortedException) ndre.Report(
								ExceptionReportOptions.WithNoLogging | ExceptionReportOptions.WithNoSummary);
						}
						catch (OperationCanceledException) when (cts.IsCancellationRequested)
						{
							// The filter matches only cancellation from this timeout token; other
							// cancellations fall through to the general catch.
							error = new DeadConnectionException(context, timeout);
						}
						catch (Exception e)
						{
							error = new ConnectionAbortedException(
								context,
								"Connection aborted waiting for data",
								e);
						}
					}

					if (error != null)
					{
						context.AbortAndSetError(error);
					}
					else
					{
						await next(context);
					}
				};
			});
		}

		public class NoDataReceivedException : ConnectionAbortedException
		{
			public NoDataReceivedException(ConnectionContext context)
				: base(context, "Connection closed with no data received")
			{
			}
		}

		public class DeadConnectionException : ConnectionAbortedException
		{
			private readonly TimeSpan _timeout;

			public override string Message =>
				$"Connection aborted by server : no data received within {_timeout.TotalSeconds} seconds of connection start";

			public DeadConnectionException(ConnectionContext context, TimeSpan timeout)
				: base(context)
			{
				_timeout = timeout;
			}
		}
	}
}
