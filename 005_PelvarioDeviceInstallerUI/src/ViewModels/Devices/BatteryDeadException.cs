/*
 * Marker exception for a dead battery, carrying no extra data.
 */
using System;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class BatteryDeadException : Exception
    {
    }
}
