/*
 * Pairs a device identifier with a version string.
 */
using Pelvario.DeviceInstaller.Core.Models;

namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public class StartupInfo
    {
        public DeviceIdentifier DeviceIdentifier { get; set; }

        public string Version { get; set; }
    }
}
