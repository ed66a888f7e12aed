/*
 * A disposable IDuplexPipe with a transport id, status and completion task; RunAsync runs it under
 * a cancellation token, and Abort takes an optional ConnectionAbortedException.
 */
using System;
using System.IO.Pipelines;
using System.Threading;
using System.Threading.Tasks;
using SyveVik.Devices.Abstractions.Connections.Exceptions;

namespace SyveVik.Devices.Utility.Pipelines.Processing
{
    public interface IDuplexPipeTransport : IDuplexPipe, IDisposable
    {
        string     TransportId { get; }
        DuplexPipeStatus Status { get; }
        Task Completion { get; }
        Task RunAsync(CancellationToken token);
        void Abort(ConnectionAbortedException ex = null);
    }
}
