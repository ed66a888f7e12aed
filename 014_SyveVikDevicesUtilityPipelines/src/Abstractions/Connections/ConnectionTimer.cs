using System;
using System.Diagnostics;
using System.Threading;

namespace SyveVik.Devices.Abstractions.Connections
{
    /// <summary>
    /// Tracks how long a connection has been idle. Each received or transmitted message restarts
    /// the idle time; a <see cref="Tick"/> that finds it past <see cref="IdleTimeout"/> calls the
    /// timeout action once, with the connection.
    /// </summary>
    public class ConnectionTimer
    {
        private readonly Action<ConnectionContext> _onTimedOut;
        private readonly ConnectionContext _context;
        private long _lastActivity;
        private int _running;
        private int _timedOut;

        /// <summary>
        /// Creates the timer for <paramref name="context"/>.
        /// </summary>
        public ConnectionTimer(TimeSpan idleTimeout, Action<ConnectionContext> onTimedOut, ConnectionContext context)
        {
            IdleTimeout = idleTimeout;
            _onTimedOut = onTimedOut;
            _context = context;
        }

        /// <summary>
        /// How long the connection may stay without traffic.
        /// </summary>
        public TimeSpan IdleTimeout { get; }

        /// <summary>
        /// Starts timing.
        /// </summary>
        public void ConnectionStarted()
        {
            Touch();
            Volatile.Write(ref _running, 1);
        }

        /// <summary>
        /// Stops timing; later ticks do nothing.
        /// </summary>
        public void ConnectionEnded() => Volatile.Write(ref _running, 0);

        /// <summary>
        /// A message was received.
        /// </summary>
        public void Receive() => Touch();

        /// <summary>
        /// A message was sent.
        /// </summary>
        public void Transmit() => Touch();

        /// <summary>
        /// Checks the idle time; called on every heartbeat.
        /// </summary>
        public void Tick()
        {
            if (Volatile.Read(ref _running) == 0)
                return;

            var idle = Stopwatch.GetElapsedTime(Interlocked.Read(ref _lastActivity));

            if (idle > IdleTimeout && Interlocked.Exchange(ref _timedOut, 1) == 0)
                _onTimedOut?.Invoke(_context);
        }

        private void Touch() => Interlocked.Exchange(ref _lastActivity, Stopwatch.GetTimestamp());
    }
}
