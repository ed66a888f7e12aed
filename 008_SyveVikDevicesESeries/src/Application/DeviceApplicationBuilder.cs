/*
 * Assembles a per-connection message pipeline from registered components and an optional parallel
 * stage, and keeps separate lists of connect and disconnect hooks. Invoke and the Add overloads
 * queue wrappers, and Build folds them from last to first into one delegate, so components run in
 * registration order. Parallel configures a nested builder whose stage is appended at Build time.
 * That stage registers routed-message handlers on the transport, starts every Run middleware
 * concurrently and waits for the transport's resource counter to clear. It then releases the pumps
 * and awaits all the work it started. Each builder can be built once.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Connections;
using SyveVik.Devices.ESeries.Abstractions.Connections;

namespace SyveVik.Devices.ESeries.Application
{
    /// <summary>
    /// The application on the end of the device device connection pipeline. This class allows
    /// for the management of message routing by chaining together small delegates into a
    /// full async message pump.
    //
    /// Binary transforms can be applied as middleware so long as they handle the
    /// application of the predicate wrapped action. This allows for asynchronous binary transforms to be used
    /// by different application instances.
    /// </summary>
    public delegate Task DeviceApplicationDelegate(ESeriesBufferedTransport middleware);

    public class DeviceApplicationBuilder
    {
        private readonly ParallelApplicationBuilder _parallelApplicationBuilder;
        public DeviceApplicationBuilder()
        {
            _parallelApplicationBuilder = new ParallelApplicationBuilder();
        }

        /// <summary>
        /// Incremented by Build; any value above zero on entry makes a second Build throw.
        /// </summary>
        private int _built = 0;

        private readonly IList<Func<DeviceApplicationDelegate, DeviceApplicationDelegate>> _components = new List<Func<DeviceApplicationDelegate, DeviceApplicationDelegate>>();

        private readonly List<Func<ESeriesBufferedTransport, Task>> _connectionConfigurations = new List<Func<ESeriesBufferedTransport, Task>>();
        private readonly List<Func<ESeriesBufferedTransport, Task>> _disconnectionConfigurations = new List<Func<ESeriesBufferedTransport, Task>>();

        public class ParallelApplicationBuilder: IParallelApplicationBuilder
        {
            /// <summary>
            /// Set by Parallel after its callback runs; it tells the outer Build to append this
            /// stage.
            /// </summary>
            public bool WasConfigured { get; set; }
            private int _pBuilt = 0;
            private readonly IList<Func<ESeriesBufferedTransport, Task>> _middlewares = new List<Func<ESeriesBufferedTransport, Task>>();
            private readonly List<(Func<IESeriesRoutedMessage, bool>, Func<IESeriesRoutedMessage, Task>)> _predicateActions = new List<(Func<IESeriesRoutedMessage, bool>, Func<IESeriesRoutedMessage, Task>)>();

            public IParallelApplicationBuilder For(Func<IESeriesRoutedMessage, bool> predicate, Func<IESeriesRoutedMessage, Task> handler)
            {
                _predicateActions.Add((predicate, handler));

                return this;
            }

            public IParallelApplicationBuilder Run(Func<ESeriesBufferedTransport, Task> middleware)
            {
                _middlewares.Add(middleware);
                return this;
            }

            public Func<ESeriesBufferedTransport, Task> Build()
            {
                // The post-increment lets only the first call pass; the counter still rises when a
                // later call throws.
                if (_pBuilt++ > 0) throw new InvalidOperationException($"{nameof(DeviceApplicationBuilder)}.{nameof(DeviceApplicationBuilder.ParallelApplicationBuilder)} was built more than once");
                return async (transport) =>
                {
                    using (transport.MiddlewareTrace($"Parallel Application Delegate"))
                    {
                        var tasks = new List<Task>();
                        var handlerTasks = new List<Task>();

                        try
                        {
                            // When any message comes into this parallel transformer, run it through each route predicate
                            // action pair. If the predicate is true, run the action.
                            // We must apply the predicateActions by their own connection context in order to avoid any duplication of data.
                            if (_predicateActions.Any())
                            {
                                // The route list is passed as callback state and re-checked with a
                                // type pattern before use. Every predicate is tested, and each
                                // match starts its handler, so one message can start several
                                // handlers.
                                transport.OnReceived((handlers, msg) =>
                                {
                                    if (handlers is List<(Func<IESeriesRoutedMessage, bool>, Func<IESeriesRoutedMessage, Task>)> predicateActions)
                                    {
                                        foreach (var (predicate, handler) in predicateActions)
                                        {
                                            if (predicate(msg))
                                            {
                                                var handlerTask = handler(msg);
                                                // The receive callback adds to this list while the
                                                // stage later copies it, so both sides lock the same
                                                // list.
                                                lock (handlerTasks)
                                                {
                                                    handlerTasks.Add(handlerTask);
                                                }
                                            }
                                        }
                                    }
                                }, _predicateActions);
                            }

                            // Middlewares are called in registration order without being awaited,
                            // so they run concurrently; each runs synchronously only up to its
                            // first await.
                            foreach (var middleware in _middlewares)
                            {
                                tasks.Add(middleware(transport));
                            }

                            IAsyncResourceCounter resourceCounter = transport.Features.Get<IAsyncResourceCounter>();
                            // The stage stays open until every lease on the transport's resource
                            // counter has been returned, or continues at once if none is held.
                            await resourceCounter.WaitForClearance();
                        }
                        finally
                        {
                            // Pumps are released in finally, so they are freed even when
                            // registration, a middleware call or the clearance wait throws.
                            transport.ReleasePumps();
                        }

                        await Task.WhenAll(tasks);

                        // Handler tasks started by received messages are awaited too, so their
                        // exceptions surface here and they do not outlive the stage.
                        Task[] pendingHandlers;
                        lock (handlerTasks)
                        {
                            // Taking a snapshot under the lock gives Task.WhenAll a fixed set of
                            // the handler tasks started so far.
                            pendingHandlers = handlerTasks.ToArray();
                        }
                        await Task.WhenAll(pendingHandlers);
                    }
                };
            }
        }

        public DeviceApplicationDelegate Build()
        {
            if (_built++ > 0) throw new InvalidOperationException($"{nameof(DeviceApplicationBuilder)} was built more than once");
            // The innermost delegate does nothing, so the last component's next is a no-op.
            DeviceApplicationDelegate complete = (middleware) => Task.CompletedTask;
            if (_parallelApplicationBuilder.WasConfigured)
            {
                var parallelApp = _parallelApplicationBuilder.Build();
                // The parallel stage is added last and ignores its next delegate, so it ends the
                // chain after every other component.
                _components.Add((_) =>
                {
                    return (ESeriesBufferedTransport context) => parallelApp(context);
                });
            }

            // Folding in reverse makes the first-added component the outermost. With Add(a) then
            // Add(b), b wraps the no-op and a wraps that, so a runs first, then b.
            foreach (var component in _components.Reverse())
                complete = component(complete);

            return complete;
        }

        public async Task ApplyOnConnected(ESeriesBufferedTransport transport)
        {
            // Hooks run one after another in registration order; an exception stops the remaining
            // hooks.
            foreach (var config in _connectionConfigurations)
            {
                await config(transport);
            }
        }
        public async Task ApplyOnDisconnected(ESeriesBufferedTransport transport)
        {
            foreach (var config in _disconnectionConfigurations)
            {
                await config(transport);
            }
        }

        /// <summary>
        /// The middleware receives the next delegate and decides whether and when to call it.
        /// </summary>
        public DeviceApplicationBuilder Invoke(Func<ESeriesBufferedTransport, DeviceApplicationDelegate, Task> middleware)
        {
            _components.Add(next =>
            {
                return transport =>
                {
                    return middleware(transport, next);
                };
            });
            return this;
        }

        public DeviceApplicationBuilder Add(DeviceApplicationDelegate del)
        {
            // The delegate is awaited fully before next runs, so the two never overlap.
            _components.Add(next =>
            {
                return async (mw) =>
                {
                    await del(mw);
                    await next(mw);
                };
            });

            return this;
        }

        public DeviceApplicationBuilder Add(Func<DeviceApplicationDelegate, DeviceApplicationDelegate> func)
        {
            _components.Add(func);

            return this;
        }

        /// <summary>
        /// Will apply middleware in order to a new connection context if any given predicate is true for the incoming message.
        /// </summary>
        /// <param name="parallelBuilder"></param>
        /// <returns></returns>
        public DeviceApplicationBuilder Parallel(Action<ParallelApplicationBuilder> parallelBuilder)
        {
            // Repeated Parallel calls configure the same nested builder, so their routes and
            // middlewares accumulate into one stage.
            parallelBuilder(_parallelApplicationBuilder);
            _parallelApplicationBuilder.WasConfigured = true;

            return this;
        }

        /// <summary>
        /// OnConnect and OnDisconnect hooks sit outside the Build chain and run only through
        /// ApplyOnConnected and ApplyOnDisconnected.
        /// </summary>
        public DeviceApplicationBuilder OnConnect(Func<ESeriesBufferedTransport, Task> configuration)
        {
            _connectionConfigurations.Add(configuration);
            return this;
        }

        public DeviceApplicationBuilder OnDisconnect(Func<ESeriesBufferedTransport, Task> configuration)
        {
            _disconnectionConfigurations.Add(configuration);
            return this;
        }
    }
}
