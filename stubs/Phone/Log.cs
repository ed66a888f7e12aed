// Stand-in for the phone's system log (logcat): the app's Serilog events go to standard error.
using System;
using Serilog;
using Serilog.Core;
using Serilog.Events;

namespace Phone.Stub
{
    internal class StandardErrorSink : ILogEventSink
    {
        public void Emit(LogEvent logEvent)
        {
            Console.Error.WriteLine($"(log {logEvent.Level}) {logEvent.RenderMessage()}{(logEvent.Exception == null ? "" : ": " + logEvent.Exception)}");
        }

        /// <summary>
        /// Warnings and errors, or everything from Debug on when verbose.
        /// </summary>
        public static void Install(bool verbose)
        {
            Serilog.Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Is(verbose ? LogEventLevel.Debug : LogEventLevel.Warning)
                .WriteTo.Sink(new StandardErrorSink())
                .CreateLogger();
        }
    }
}
