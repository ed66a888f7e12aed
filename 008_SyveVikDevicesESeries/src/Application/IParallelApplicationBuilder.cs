/*
 * Fluent builder contract: each registration call returns the builder for chaining, and Build
 * produces one function that takes a buffered transport.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Connections;
using System;
using System.Threading.Tasks;

namespace SyveVik.Devices.ESeries.Application
{
    public interface IParallelApplicationBuilder
    {
        /// <summary>
        /// Pairs a test on routed messages with an async handler.
        /// </summary>
        IParallelApplicationBuilder For(Func<IESeriesRoutedMessage, bool> predicate, Func<IESeriesRoutedMessage, Task> handler);

        IParallelApplicationBuilder Run(Func<ESeriesBufferedTransport, Task> middleware);

        Func<ESeriesBufferedTransport, Task> Build();
    }
}
