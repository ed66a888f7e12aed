/*
 * Wraps the rest of the connection pipeline to time it and report a summary afterwards. Messages
 * from whatever the inner pipeline throws are collected, one line per inner exception of an
 * AggregateException. They are passed to each registered IConnectionSummaryService together with
 * the start and end times. The summary is skipped when any error already on the context carries
 * the WithNoSummary option, and the caught exception is rethrown after the summaries are posted.
 */
using System;
using System.Collections.Generic;
using System.Text;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.Abstractions.Connections.Builders;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Utility.Pipelines.Services;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
	public static class ConnectionSummariesLoggingConnectionBuilderExtensions
	{
		public static IConnectionMiddlewareBuilder LogConnectionSummaries(
			this IConnectionMiddlewareBuilder builder) =>
			builder.Use(next =>
			{
				return async context =>
				{
					Exception? exception = null;
					var start = DateTimeOffset.UtcNow;
					StringBuilder connectionErrors = new StringBuilder();
					try
					{
						await next(context);
					}
					catch (AggregateException ae)
					{
						exception = ae;
						foreach (var e in ae.InnerExceptions)
						{
							connectionErrors.AppendLine(e.Message);
						}
					}
					catch (Exception e)
					{
						exception = e;
						connectionErrors.AppendLine(e.Message);
					}

					var end = DateTimeOffset.UtcNow;

					// The messages of what the rest of the pipeline threw, null when it completed.
					string? error = exception != null ? connectionErrors.ToString() : null;
					var errors = context.Errors;
					var skipSummary = false;
					// One flagged error is enough to suppress the summary for the whole
					// connection; the dead-connection check flags connections that send no data
					// this way.
					foreach (var ex in errors)
					{
						var opts = ex.GetReportingOptions();
						if (opts.HasFlag(ExceptionReportOptions.WithNoSummary))
						{
							skipSummary = true;
						}
					}

					if (!skipSummary)
					{
						// Post a connection summary for the completed readings
						var services = context.Features.Get<IServiceProvider>();
						var connectionSummaryServices =
							services.GetRequiredService<IEnumerable<IConnectionSummaryService>>();
						foreach (var svc in connectionSummaryServices)
						{
							// Each service is tried separately, so a failing one is logged without
							// stopping the others or replacing the connection's own exception.
							try
							{
								await svc.PostConnectionSummaryAsync(start, end, context, error);
							}
							catch (Exception e)
							{
								context.Logger.LogError(
									e,
									$"Error posting connection summary to {svc.GetType().Name}");
							}
						}
					}

					if (exception != null)
					{
						throw exception;
					}
				};
			});
	}
}
