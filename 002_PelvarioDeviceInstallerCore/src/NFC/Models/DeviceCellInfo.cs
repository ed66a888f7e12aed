/*
 * Holds a device's cellular settings; HasInfo is true only when the APN and both DNS entries are
 * non-null and non-empty.
 */
namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public class DeviceCellInfo
    {
        public string APN { get; set; }
        public string PrimaryDNS { get; set; }
        public string SecondaryDNS { get; set; }
        public bool HasInfo()
        {
            return !string.IsNullOrEmpty(APN) && 
                   !string.IsNullOrEmpty(PrimaryDNS) &&
                   !string.IsNullOrEmpty(SecondaryDNS);
        }
    }
}
