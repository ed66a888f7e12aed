using System;

namespace SyveVik.Devices.Abstractions.Connections.Exceptions
{
    /// <summary>
    /// How an exception recorded on a connection is to be reported.
    /// </summary>
    [Flags]
    public enum ExceptionReportOptions
    {
        /// <summary>
        /// Reported as usual.
        /// </summary>
        None = 0,
        /// <summary>
        /// Not logged.
        /// </summary>
        WithNoLogging = 1,
        /// <summary>
        /// No connection summary is posted for it.
        /// </summary>
        WithNoSummary = 2,
    }

    /// <summary>
    /// Attaches <see cref="ExceptionReportOptions"/> to an exception and reads them back.
    /// </summary>
    public static class ExceptionReportExtensions
    {
        private const string ReportOptionsKey = "ExceptionReportOptions";

        /// <summary>
        /// Stores <paramref name="options"/> on <paramref name="exception"/> and returns it.
        /// </summary>
        public static Exception Report(this Exception exception, ExceptionReportOptions options)
        {
            exception.Data[ReportOptionsKey] = options;
            return exception;
        }

        /// <summary>
        /// The options stored by <see cref="Report"/>; None when there are none.
        /// </summary>
        public static ExceptionReportOptions GetReportingOptions(this Exception exception) =>
            exception.Data[ReportOptionsKey] is ExceptionReportOptions options ? options : ExceptionReportOptions.None;
    }
}
