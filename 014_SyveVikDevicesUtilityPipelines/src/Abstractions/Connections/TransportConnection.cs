using System.Collections.Generic;
using System.IO.Pipelines;
using Microsoft.AspNetCore.Http.Features;
using SyveVik.Devices.Abstractions.Connections.Exceptions;
using SyveVik.Devices.Abstractions.Connections.Features;

namespace SyveVik.Devices.Abstractions.Connections
{
    /// <summary>
    /// A connection whose transport side is pumped by the derived class through
    /// <see cref="Application"/>, while consumers use <see cref="ConnectionContext.Transport"/>.
    /// </summary>
    public abstract class TransportConnection : ConnectionContext
    {
        private IDictionary<object, object> _items;

        /// <summary>
        /// Creates the connection with an empty feature collection that holds its error list.
        /// </summary>
        protected TransportConnection()
        {
            Features = new FeatureCollection();
            Features.Set<IConnectionErrorsFeature>(this);
        }

        /// <inheritdoc />
        public override string ConnectionId { get; set; }

        /// <inheritdoc />
        public override IFeatureCollection Features { get; }

        /// <inheritdoc />
        public override IDictionary<object, object> Items
        {
            get => _items ??= new Dictionary<object, object>();
            set => _items = value;
        }

        /// <inheritdoc />
        public override IDuplexPipe Transport { get; set; }

        /// <summary>
        /// The pipe the transport pumps: what it reads from the device goes to its Output, what it
        /// sends comes from its Input.
        /// </summary>
        public IDuplexPipe Application { get; set; }

        /// <summary>
        /// Cancels the pending read of outgoing data, which ends the send side. Derived classes
        /// that must stop more than that override <see cref="ConnectionContext.Abort()"/> as well.
        /// </summary>
        public override void Abort(ConnectionAbortedException abortReason)
        {
            Application?.Input.CancelPendingRead();
        }
    }
}
