/*
 * Registers task handlers with dependency injection and adds parallel-stage middlewares that run
 * them in polling loops for a connection. HandleTask runs one resolved handler type until the
 * transport's input channel completes, logging failures and retrying. HandleAllTasksAsync resolves
 * every registered ITaskHandler, runs each in its own background loop with a fixed delay on a
 * joint token, and awaits them all. Cancellation is logged at trace level and ends the loops.
 */
using System;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using SyveVik.Devices.Abstractions.Connections;
using SyveVik.Devices.ESeries.Application;
using SyveVik.Devices.ESeries.Connections.Features;
using SyveVik.Devices.ESeries.Services;
using SyveVik.Devices.ESeries.Abstractions.Connections.Features.Middleware;
using SyveVik.Devices.ESeries.Abstractions.Connections.Features.PipelineApplication;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
    public static class TaskHandlingMiddleware
    {
        public static IServiceCollection AddTaskHandler<THandler>(this IServiceCollection services)
            where THandler : class, ITaskHandler
        {
            // THandler is a singleton, and ITaskHandler resolves to that same instance. Each call
            // adds one more ITaskHandler registration, and HandleAllTasksAsync enumerates all of
            // them.
            return services.AddSingleton<THandler>().AddSingleton<ITaskHandler>(provider => provider.GetRequiredService<THandler>());
        }

        public static IParallelApplicationBuilder HandleTask<TTask>(this IParallelApplicationBuilder appBuilder)
            where TTask : class, ITaskHandler
        {
            return appBuilder
            .Run(async transport =>
            {
                using (transport.MiddlewareTrace(typeof(TTask).Name))
                using (transport.TaskTrace(typeof(TTask).Name))
                {
                    // Only the input channel completing ends this loop.
                    CancellationToken token = transport.InputChannelCompleteToken;

                    var services = transport.Features.Get<IServiceProvider>();
                    // The handler is resolved by its concrete type, so TTask must be registered as
                    // itself, as AddTaskHandler does.
                    var taskHandler = (TTask)services.GetService(typeof(TTask));
                    while (!token.IsCancellationRequested)
                    {
                        try
                        {
                            await taskHandler.CheckForAndPerformTasksAsync(transport, token);
                            // Delaying with the token lets cancellation cut the wait short instead
                            // of letting the interval run out.
                            await Task.Delay(taskHandler.IterationDelay, token);
                        }
                        catch (OperationCanceledException) when (token.IsCancellationRequested)
                        {
                            transport.Logger.LogTrace($"{taskHandler.HandlerName} task for {transport.DeviceId} " +
                                $"was canceled by underlying connection");
                        }
                        catch (TaskCanceledException)
                        {
                            // A cancellation not caused by this token, such as one raised inside
                            // the handler, is logged and the loop continues.
                            transport.Logger.LogTrace($"{taskHandler.HandlerName} task for {transport.DeviceId} " +
                                $"was canceled by underlying connection");
                        }
                        catch (Exception e)
                        {
                            // Other failures are logged and the loop repeats; because the delay is
                            // skipped, the next check starts at once.
                            transport.Logger.LogError(e, $"Access to {taskHandler.HandlerName} handler failed : ");
                        }
                    }
                }
            });
        }

        public static IParallelApplicationBuilder HandleAllTasksAsync(this IParallelApplicationBuilder appBuilder)
        {
            return appBuilder
                .Run(async transport =>
                {
                    using (transport.MiddlewareTrace(nameof(SyveVik.Devices.ESeries.Connections.Middleware.TaskHandlingMiddleware.HandleAllTasksAsync)))
                    using (transport.TaskTrace("Handle Tasks"))
                    {
                        // The joint token stops every handler loop started below.
                        CancellationToken token = transport.GetJointCancellationToken();

                        var services = transport.Features.Get<IServiceProvider>();
                        var handlers = (IEnumerable<ITaskHandler>)services.GetService(typeof(IEnumerable<ITaskHandler>));

                        // The query is lazy: each Task.Run starts only when Task.WhenAll
                        // enumerates it, once per handler.
                        var tasks = from h in handlers
                                    select Task.Run(async () =>
                                    {
                                        // Unlike HandleTask, the try wraps the whole loop, so any
                                        // exception ends this handler's loop after being logged.
                                        try
                                        {
                                            // Integer division by the frequency gives whole
                                            // seconds. With a frequency of 10,000,000 and a
                                            // timestamp of 123,456,789,000, the start is 12,345,
                                            // so the log shows elapsed seconds.
                                            var startTimestamp = System.Diagnostics.Stopwatch.GetTimestamp() / System.Diagnostics.Stopwatch.Frequency;
                                            while (!token.IsCancellationRequested)
                                            {
                                                transport.Logger.LogTrace($"{transport.ConnectionId} {h.HandlerName} check for {transport.DeviceId}  @ +{(System.Diagnostics.Stopwatch.GetTimestamp() / System.Diagnostics.Stopwatch.Frequency) - startTimestamp}");
                                                await h.CheckForAndPerformTasksAsync(transport, token);
                                                // A fixed five-second pause separates checks, and
                                                // the token cancels it early.
                                                await Task.Delay(5000, token);
                                            }
                                        }
                                        catch (OperationCanceledException) when (token.IsCancellationRequested)
                                        {
                                            transport.Logger.LogTrace($"{h.HandlerName} task for {transport.DeviceId} " +
                                                $"was canceled by underlying connection");
                                        }
                                        catch (TaskCanceledException)
                                        {
                                            transport.Logger.LogTrace($"{h.HandlerName} task for {transport.DeviceId} " +
                                                $"was canceled by underlying connection");
                                        }
                                        catch (Exception e)
                                        {
                                            transport.Logger.LogError(e, $"Access to {h.HandlerName} handler failed : ");
                                        }
                                    });

                        try
                        {
                            // Each handler task catches its own exceptions, so this await normally
                            // completes once all the loops have ended.
                            await Task.WhenAll(tasks);
                        }
                        catch (AggregateException e)
                        {
                            foreach (var ex in e.InnerExceptions)
                            {
                                transport.Logger.LogError(ex, "Exception occurred in Task Handler");
                            }
                        }
                        catch (Exception e)
                        {
                            transport.Logger.LogError(e, "Exception occurred in Task Handler");
                        }

                    }
                });
        }
    }
}
