using System;
using System.Collections.Generic;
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

        /// <summary>
        /// Chains the middlewares in the order they were added; the last one's next does nothing.
        /// </summary>
        ConnectionDelegate Build();
    }

    /// <summary>
    /// The default <see cref="IConnectionMiddlewareBuilder"/>.
    /// </summary>
    public class ConnectionMiddlewareBuilder : IConnectionMiddlewareBuilder
    {
        private readonly List<Func<ConnectionDelegate, ConnectionDelegate>> _components = new List<Func<ConnectionDelegate, ConnectionDelegate>>();

        /// <inheritdoc />
        public IConnectionMiddlewareBuilder Use(Func<ConnectionDelegate, ConnectionDelegate> middleware)
        {
            _components.Add(middleware);
            return this;
        }

        /// <inheritdoc />
        public ConnectionDelegate Build()
        {
            ConnectionDelegate app = _ => Task.CompletedTask;

            for (int i = _components.Count - 1; i >= 0; i--)
                app = _components[i](app);

            return app;
        }
    }
}
