using System;

namespace SyveVik.Devices.TSeries
{
    /// <summary>
    /// The T-Series terminal models, one bit each so that several can be named together.
    /// </summary>
    [Flags]
    public enum IonxTerminalModel
    {
        /// <summary>
        /// Edge T4
        /// </summary>
        EdgeT4 = 1,
        /// <summary>
        /// Edge T5
        /// </summary>
        EdgeT5 = 2,
        /// <summary>
        /// Edge T6
        /// </summary>
        EdgeT6 = 4,
        /// <summary>
        /// Edge T7
        /// </summary>
        EdgeT7 = 8,
    }
}
