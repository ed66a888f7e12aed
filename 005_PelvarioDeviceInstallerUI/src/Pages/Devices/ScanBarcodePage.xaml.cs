/*
 * Runs a modal scanning page that returns the first valid serial number to its caller through an
 * awaitable Task. The view model checks what the viewfinder reports and raises events. The page
 * turns a valid scan into a trimmed result and closes itself. Repeated invalid scans escalate from
 * short toasts to a snackbar that stays up. Leaving the page by any route cancels the task unless
 * a result was already set.
 */
using System;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Services;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanBarcodePage : ContentPage
    {
        public delegate ScanBarcodePage Factory(SerialNumberValidation validation);

        /// <summary>
        /// Completed at most once; the Try calls let whichever of result or cancel comes second do
        /// nothing.
        /// </summary>
        private readonly TaskCompletionSource<string> _tcs;
        private readonly ILocalizationService _localizationService;
        private readonly IToast.Factory _toastFactory;
        private readonly ISnackbar.Factory _snackbarFactory;

        /// <summary>
        /// Counts invalid-barcode events; the snackbar's Okay action resets it to zero.
        /// </summary>
        private int _numErrors;
        /// <summary>
        /// The notification on screen, dismissed before another replaces it.
        /// </summary>
        private IDismissableNotification? _notification;
        private bool _isDiscarding;

        public Task<string> Task => _tcs.Task;
        public ScanBarcodeViewModel ViewModel { get; }

        public ScanBarcodePage(
            ILocalizationService localizationService,
            IToast.Factory toastFactory,
            ISnackbar.Factory snackbarFactory,
            ScanBarcodeViewModel.Factory viewModelFactory,
            SerialNumberValidation validation)
        {
            _localizationService = localizationService;
            _toastFactory = toastFactory;
            _snackbarFactory = snackbarFactory;

            _tcs = new TaskCompletionSource<string>();

            InitializeComponent();

            BindingContext = ViewModel = viewModelFactory.Invoke(validation);
            _viewfinder.ValidateBarcode = ScanBarcodeViewModel.TryParseSerialNumber;

            ViewModel.ValidBarcodeDetected += ViewModel_ValidBarcodeDetected;
            ViewModel.InvalidBarcodesDetected += ViewModel_InvalidBarcodesDetected;
        }

        private void ViewModel_InvalidBarcodesDetected(object sender, EventArgs e)
        {
            // Post-increment compares the old count, so events with counts 0 through 9 show ten
            // toasts, and the eleventh switches to the snackbar.
            if (_numErrors++ < 10)
            {
                _notification?.Dismiss();
                _notification = _toastFactory.Invoke(
                    message: _localizationService.GetString("ScanBarcode_Error_InvalidBarcode"),
                    duration: IToast.Duration.Short).Show();
            }
            else if (_notification is IToast)
            {
                // Reached only while a toast is current, so the snackbar replaces it once, and
                // later errors add nothing until Okay resets the count.
                _notification.Dismiss();
                _notification = _snackbarFactory.Invoke(
                    message: _localizationService.GetString("ScanBarcode_Error_InvalidBarcode_ContactUs"),
                    duration: ISnackbar.Duration.Indefinite,
                    actionString: _localizationService.GetString("Button_Okay"),
                    action: () => _numErrors = 0,
                    arguments: this).Show();
            }
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            _tcs.TrySetCanceled();
        }

        private async void DiscardButton_Clicked(object sender, EventArgs e)
        {
            // Stops a second tap from popping the page again while the first pop is still running.
            if (_isDiscarding)
            {
                return;
            }
            _isDiscarding = true;

            await Navigation.PopModalAsync();
        }

        private async void ViewModel_ValidBarcodeDetected(object sender, string barcode)
        {
            // Unsubscribing first keeps a later detection from setting the result or popping the
            // page a second time.
            ViewModel.ValidBarcodeDetected -= ViewModel_ValidBarcodeDetected;

            _tcs.TrySetResult(barcode?.Trim());
            _notification?.Dismiss();
            await Navigation.PopModalAsync();
        }
    }
}
