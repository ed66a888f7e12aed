/*
 * Writes an event's id, dates, name and source, with a settable Expiration alongside.
 */
using System;

namespace SyveVik.Devices.TSeries.Processing {
    public interface IEventWriter {
        TimeSpan Expiration { get; set; }
        /// <summary>
        /// Omitting the argument passes Guid.Empty.
        /// </summary>
        void WriteEventId(Guid guid = default(Guid));
        void WriteServerDate(DateTime timestamp);
        void WriteMessageDate(DateTime timestamp);
        void SignalServerDate();
        void WriteEventName(string name);
        void WriteEventSource(string source);
    }
}
