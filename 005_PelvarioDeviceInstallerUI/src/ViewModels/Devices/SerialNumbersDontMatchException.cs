/*
 * Exception for mismatched serial numbers, carrying the scanned serial number.
 */
using System;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    public class SerialNumbersDontMatchException : Exception
    {
        public string ScannedSerialNumber { get; set; }
    }
}
