using System;
using System.Collections.Generic;
using System.IO.Pipelines;
using Microsoft.AspNetCore.Http.Features;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Abstractions.Connections.Features;

namespace SyveVik.Devices.Abstractions.Connections
{
    /// <summary>
    /// One connection to a device: its id, features, items, transport pipe and logger, and the
    /// errors it was aborted with.
    /// </summary>
    public abstract class ConnectionContext : IConnectionErrorsFeature
    {
        private readonly List<Exception> _errors = new List<Exception>();

        /// <summary>
        /// The connection's identifier.
        /// </summary>
        public abstract string ConnectionId { get; set; }

        /// <summary>
        /// The features of the connection.
        /// </summary>
        public abstract IFeatureCollection Features { get; }

        /// <summary>
        /// Values stored for the lifetime of the connection.
        /// </summary>
        public abstract IDictionary<object, object> Items { get; set; }

        /// <summary>
        /// The pipe the application reads from and writes to.
        /// </summary>
        public abstract IDuplexPipe Transport { get; set; }

        /// <summary>
        /// The logger of the connection.
        /// </summary>
        public virtual ILogger Logger { get; set; } = NullLogger.Instance;

        /// <summary>
        /// The errors recorded through <see cref="AbortAndSetError"/>, oldest first.
        /// </summary>
        public virtual IEnumerable<Exception> Errors
        {
            get
            {
                lock (_errors)
                    return _errors.ToArray();
            }
        }

        /// <summary>
        /// Aborts the connection.
        /// </summary>
        public virtual void Abort() =>
            Abort(new ConnectionAbortedException(this, "The connection was aborted by the application."));

        /// <summary>
        /// Aborts the connection for <paramref name="abortReason"/>.
        /// </summary>
        public abstract void Abort(ConnectionAbortedException abortReason);

        /// <summary>
        /// Records <paramref name="error"/> in <see cref="Errors"/> and aborts the connection with it.
        /// </summary>
        public virtual void AbortAndSetError(ConnectionAbortedException error)
        {
            lock (_errors)
                _errors.Add(error);

            Abort(error);
        }
    }
}
