using System;

namespace SyveVik.Devices.Abstractions.Connections.Exceptions
{
    /// <summary>
    /// A connection was aborted; <see cref="Context"/> is the connection.
    /// </summary>
    public class ConnectionAbortedException : OperationCanceledException
    {
        /// <summary>
        /// The aborted connection.
        /// </summary>
        public ConnectionContext Context { get; }

        /// <summary>
        /// Creates the exception for <paramref name="context"/>.
        /// </summary>
        public ConnectionAbortedException(ConnectionContext context)
            : this(context, "The connection was aborted")
        {
        }

        /// <summary>
        /// Creates the exception for <paramref name="context"/>.
        /// </summary>
        public ConnectionAbortedException(ConnectionContext context, string message)
            : base(message)
        {
            Context = context;
        }

        /// <summary>
        /// Creates the exception for <paramref name="context"/>.
        /// </summary>
        public ConnectionAbortedException(ConnectionContext context, string message, Exception inner)
            : base(message, inner)
        {
            Context = context;
        }
    }
}
