/*
 * Pushes a named entry onto the transport's middleware call trace, logs the trace at trace level,
 * and returns a handle whose Dispose pops the entry, so a using block brackets one middleware
 * step.
 */
using System;
using Microsoft.Extensions.Logging;
using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.ESeries.Connections;

namespace SyveVik.Devices.ESeries.Application
{
    public static class MiddlewareTraceExtensions
    {
        public static IDisposable MiddlewareTrace(this ESeriesBufferedTransport transport, string name)
        {
            var trace = transport.Features.Get<IMiddlewareCallTrace>();
            trace.Push(name);
            trace.LogMiddlewareTrace(LogLevel.Trace);
            return new StackPop(trace);
        }

        private class StackPop : IDisposable
        {
            private readonly IMiddlewareCallTrace _trace;
            public StackPop(IMiddlewareCallTrace trace)
            {
                _trace = trace;
            }

            /// <summary>
            /// Each Dispose call pops one entry, so pushes and pops only pair up when each handle
            /// is disposed exactly once.
            /// </summary>
            public void Dispose()
            {
                _trace.Pop();
            }
        }
    }
}
