/*
 * Holds SIM and modem identifiers; HasInfo reports true only when all three strings are non-null
 * and non-empty.
 */
namespace Pelvario.DeviceInstaller.Core.NFC.Models
{
    public class DeviceSimInfo
    {
        public string IMEI { get; set; }
        public string CCID { get; set; }
        public string ISMI { get; set; }

        public bool HasInfo()
        {
            return !string.IsNullOrEmpty(IMEI) && !string.IsNullOrEmpty(CCID) &&
                   !string.IsNullOrEmpty(ISMI);
        }
    }
}
