using System;
using System.Threading.Tasks;

namespace SyveVik.Devices.Abstractions.Connections.Builders
{
    /// <summary>
    /// Handles one connection.
    /// </summary>
    public delegate Task ConnectionDelegate(ConnectionContext connection);

    /// <summary>
    /// Builds the chain of middleware a connection runs through.
    /// </summary>
    public interface IConnectionMiddlewareBuilder
    {
        /// <summary>
        /// Adds a middleware, given the next one in the chain.
        /// </summary>
        IConnectionMiddlewareBuilder Use(Func<ConnectionDelegate, ConnectionDelegate> middleware);
    }
}
