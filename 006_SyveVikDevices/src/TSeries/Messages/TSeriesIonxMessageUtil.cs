/*
 * A delegate that maps an IonxMessage to a Type chosen for it.
 */
using System;
using System.Composition;

namespace SyveVik.Devices.TSeries.Messages {
    public delegate Type TSeriesIonxMessageUtilDelegate(IonxMessage message);
}
