/*
 * Shows the NFC-unavailable message as a long toast, using the localized text stored under
 * "Nfc_Error_Unavailable".
 */
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Services;

namespace Pelvario.DeviceInstaller.UI.Helpers
{
    public class NotificationHelper : INotificationHelper
    {
        private readonly IToast.Factory _toastFactory;
        private readonly ILocalizationService _localizationService;

        public NotificationHelper(IToast.Factory toastFactory, ILocalizationService localizationService)
        {
            _toastFactory = toastFactory;
            _localizationService = localizationService;
        }

        public Task ShowNFCUnavailableError()
        {
            _toastFactory(_localizationService.GetString("Nfc_Error_Unavailable"), IToast.Duration.Long).Show();
            // Show is called before an already completed task is returned, so awaiting this method
            // never waits for the toast to close.
            return Task.CompletedTask;
        }
    }
}
