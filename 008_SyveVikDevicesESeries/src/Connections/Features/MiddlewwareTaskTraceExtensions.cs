/*
 * Looks up the transport's middleware task tracker feature and returns the disposable it creates
 * while tracking the named middleware.
 */
using System;

using SyveVik.Devices.Abstractions.Connections.Features;
using SyveVik.Devices.ESeries.Connections;

namespace SyveVik.Devices.ESeries.Connections.Features
{
    public static class MiddlewwareTaskTraceExtensions
    {
        public static IDisposable TaskTrace(this ESeriesBufferedTransport transport, string name)
        {
            var trace = transport.Features.Get<IMiddlewareTaskTrackerFeature>();
            return trace.TrackMiddleware(name);
        }
    }
}
