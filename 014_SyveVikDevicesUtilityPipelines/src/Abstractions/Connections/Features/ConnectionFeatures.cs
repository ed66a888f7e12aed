using System;
using System.Collections.Generic;
using System.Net;

namespace SyveVik.Devices.Abstractions.Connections.Features
{
    /// <summary>
    /// Runs registered actions on every heartbeat of a connection.
    /// </summary>
    public interface IConnectionHeartbeatFeature
    {
        /// <summary>
        /// Registers <paramref name="action"/>, called with <paramref name="state"/> on each heartbeat.
        /// </summary>
        void OnHeartbeat(Action<object> action, object state);
    }

    /// <summary>
    /// The errors a connection was aborted with.
    /// </summary>
    public interface IConnectionErrorsFeature
    {
        /// <summary>
        /// The recorded errors, oldest first.
        /// </summary>
        IEnumerable<Exception> Errors { get; }
    }

    /// <summary>
    /// The remote end of a connection.
    /// </summary>
    public interface IRemoteEndpointFeature
    {
        /// <summary>
        /// The remote end point.
        /// </summary>
        EndPoint RemoteEndpoint { get; set; }
    }
}
