/*
 * Flag bits Message, Configuration and Event combine by bitwise OR; All is zero.
 */
using System;

namespace SyveVik.Devices.TSeries {
    [Flags]
    public enum TSeriesPlatformComponent {
        All = 0,
        Message = 1,
        Configuration = 2,
        Event = 4
    }
}
