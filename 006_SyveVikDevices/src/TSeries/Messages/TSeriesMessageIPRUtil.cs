/*
 * A delegate that maps a MessageIPR message to a Type for it.
 */
using System;

using SyveVik.Devices.Linear.IPR;

namespace SyveVik.Devices.TSeries.Messages {
    public delegate Type TSeriesMessageIPRUtilDelegate(MessageIPR m);
}
