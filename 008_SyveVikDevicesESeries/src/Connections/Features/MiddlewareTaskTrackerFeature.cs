using System;
using System.Collections.Generic;

namespace SyveVik.Devices.ESeries.Connections.Features
{
    /// <summary>
    /// Connection feature tracking which middleware tasks are running.
    /// </summary>
    public interface IMiddlewareTaskTrackerFeature
    {
        /// <summary>
        /// Marks the named middleware active until the handle is disposed
        /// </summary>
        IDisposable TrackMiddleware(string name);

        /// <summary>
        /// Names of the middlewares now running
        /// </summary>
        IEnumerable<string> ActiveMiddlewares { get; }
    }

    /// <inheritdoc />
    public class MiddlewareTaskTrackerFeature : IMiddlewareTaskTrackerFeature
    {
        private readonly List<string> _active = new List<string>();

        /// <inheritdoc />
        public IEnumerable<string> ActiveMiddlewares
        {
            get { lock (_active) return _active.ToArray(); }
        }

        /// <inheritdoc />
        public IDisposable TrackMiddleware(string name)
        {
            lock (_active) _active.Add(name);
            return new Tracked(this, name);
        }

        private class Tracked : IDisposable
        {
            private MiddlewareTaskTrackerFeature _owner;
            private readonly string _name;

            public Tracked(MiddlewareTaskTrackerFeature owner, string name)
            {
                _owner = owner;
                _name = name;
            }

            public void Dispose()
            {
                var owner = System.Threading.Interlocked.Exchange(ref _owner, null);
                if (owner == null) return;
                lock (owner._active) owner._active.Remove(_name);
            }
        }
    }
}
