using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.UI.Helpers
{
    /// <summary>
    /// Notifications shared by the NFC workflows.
    /// </summary>
    public interface INotificationHelper
    {
        /// <summary>
        /// Tells the user that NFC is off or missing on this phone.
        /// </summary>
        Task ShowNFCUnavailableError();
    }
}
