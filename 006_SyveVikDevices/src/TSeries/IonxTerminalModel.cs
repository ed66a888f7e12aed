using System;

namespace SyveVik.Devices.TSeries
{
    /// <summary>
    /// The T-Series terminal models, one bit each so that several can be named together.
    /// </summary>
    [Flags]
    public enum IonxTerminalModel
    {
        EdgeT4 = 1,
        EdgeT5 = 2,
        EdgeT6 = 4,
        EdgeT7 = 8,
    }
}
