using System;
using System.Diagnostics;
using SyveVik.Devices.Abstractions.Connections;

namespace SyveVik.Devices.ESeries.Connections.Middleware
{
    /// <summary>
    /// Idle timer of one connection. Received and transmitted messages count as activity; each
    /// heartbeat Tick checks whether the connection has been idle for IdleTimeout and, once per idle
    /// period, calls the timed-out callback with the connection.
    /// </summary>
    public class ConnectionTimer
    {
        private readonly Action<ConnectionContext> _onTimedOut;
        private readonly ConnectionContext _context;
        private long _lastActivity;
        private bool _running;
        private bool _timedOut;

        public ConnectionTimer(TimeSpan idleTimeout, Action<ConnectionContext> onTimedOut, ConnectionContext context)
        {
            IdleTimeout = idleTimeout;
            _onTimedOut = onTimedOut;
            _context = context;
        }

        public TimeSpan IdleTimeout { get; }

        public void ConnectionStarted()
        {
            _running = true;
            Activity();
        }

        public void ConnectionEnded()
        {
            _running = false;
        }

        public void Receive() => Activity();

        public void Transmit() => Activity();

        public void Tick()
        {
            if (!_running || _timedOut) return;
            if (Stopwatch.GetElapsedTime(System.Threading.Interlocked.Read(ref _lastActivity)) < IdleTimeout) return;
            _timedOut = true;
            _onTimedOut(_context);
        }

        private void Activity()
        {
            System.Threading.Interlocked.Exchange(ref _lastActivity, Stopwatch.GetTimestamp());
            _timedOut = false;
        }
    }
}
