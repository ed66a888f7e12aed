/*
 * Holds two static string names for NFC and proximity managers.
 */
namespace Pelvario.DeviceInstaller.Services.NFC.Jobs
{
    public class NfcJobConstants
    {
        public static string NfcManager = "NFC_MANAGER";
        public static string ProximityManager = "PROXIMITY_MANAGER";
    }
}
