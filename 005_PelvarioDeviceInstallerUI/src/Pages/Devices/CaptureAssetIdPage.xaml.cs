using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading.Tasks;
using System.Windows.Input;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Models;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Pelvario.DeviceInstaller.UI.Pages.Base;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    [SuppressMessage("Design", "CA1063:Implement IDisposable Correctly", Justification = "Not a concern with our current target platforms.")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class CaptureAssetIdPage : ContentPage
    {
        #region [ Constructor ]

        /// <summary>
        ///     Initialize a new instance of the <see cref="CaptureAssetIdPage"/> class.
        /// </summary>
        public CaptureAssetIdPage(string serialNumber, string model, ILocalizationService localizationService, CaptureAssetIdViewModel.Factory viewModelFactory)
        {
            _localizationService = localizationService;
            // One source per page, so Task settles once, with the first save or the first cancel.
            // Its awaiters resume after this page's own handler, so they see the modal closed.
            _tcs = new TaskCompletionSource<string>(TaskCreationOptions.RunContinuationsAsynchronously);
            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory(serialNumber, model);
            ViewModel.Saved += ViewModel_Saved;
            ViewModel.ImageCaptured += ViewModel_ImageCaptured;
            BindingContext = ViewModel;
        }

        private readonly TaskCompletionSource<string> _tcs;
        private readonly ILocalizationService _localizationService;
        private bool _isDiscarding;

        /// <summary>
        ///     Creates a new page for the given device.
        /// </summary>
        public delegate CaptureAssetIdPage Factory(string serialNumber, string model);

        #endregion

        #region [ Properties ]

        /// <summary>
        ///   Gets the page's view model.
        /// </summary>
        public CaptureAssetIdViewModel ViewModel { get; }

        /// <summary>
        /// Gets the listening task.
        /// Once it's completed we'll know when the user has
        /// submitted an Asset ID or cancelled this form.
        /// </summary>
        public Task<string> Task => _tcs.Task;

        /// <summary>
        /// A command to call when the user clicks the cancel button.
        /// </summary>
        public ICommand Cancel { get; }

        #endregion

        #region [ Event Handlers ]

        /// <summary>
        /// Once code detection is complete, Toggle the view.
        /// </summary>
        private void ViewModel_ImageCaptured(object sender, CaptureAssetIdResult e)
        {
            // Marshals to the main thread because the handler updates controls.
            Device.BeginInvokeOnMainThread(() =>
            {
                _img.SetResult(e.Image, e.AssetIdResult);
                _lblValidationMessage.Text = e.AssetIdResult == null
                    ? _localizationService.GetString("CaptureAssetId_Label_AssetId_Validation_NoAssetIdFound")
                    : _localizationService.GetString("CaptureAssetId_Label_AssetId_Validation");

                // Below High the confirm button and validation frame stay visible, so the entry
                // gets focus with the cursor at the end for correcting the ID.
                if (ViewModel.ConfidenceLevel < Values.Enums.ConfidenceLevel.High)
                {
                    // A null Text puts the cursor at 0.
                    _entry.CursorPosition = _entry.Text?.Length ?? 0;
                    _entry.Focus();
                }
            });
        }

        private async void ViewModel_Saved(object sender, Events.AssetNameUpdatedEventArgs e)
        {
            // Set the result before popping, because popping raises OnDisappearing, whose
            // TrySetCanceled then has no effect and the saved name reaches the awaiter.
            _tcs.TrySetResult(e.AssetName);

            // Pops only when the modal stack has an entry.
            if (Navigation.ModalStack.Count > 0)
            {
                await Navigation.PopModalAsync();
            }
        }

        #endregion

        #region [ Overrides ]

        /// <inheritdoc />
        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        /// <inheritdoc />
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Any disappearance before a save, such as discard or back navigation, ends Task as
            // cancelled, so awaiters must handle cancellation.
            _tcs.TrySetCanceled();
        }

        #endregion

        #region [ Click Handlers ]

        /// <summary>
        ///     Capture an image of the device asset id.
        /// </summary>
        private void CaptureButton_Clicked(object sender, EventArgs e)
        {
            _viewfinder.CaptureImage();
        }

        /// <summary>
        ///     Unfocus the entry so it submits.
        /// </summary>
        private void ConfirmButton_Clicked(object sender, EventArgs e)
        {
            _entry.Unfocus();
        }

        /// <summary>
        ///     Unfocus the entry when the form is discarded.
        /// </summary>
        private async void DiscardButton_Clicked(object sender, EventArgs e)
        {
            // The flag is never reset, so a double tap cannot pop twice and the page is discarded
            // at most once.
            if (_isDiscarding)
            {
                return;
            }

            _isDiscarding = true;
            _entry.Unfocus();
            await Navigation.PopModalAsync();
        }

        /// <summary>
        ///     Unfocus the entry and reset the viewfinder when the camera is clicked.
        /// </summary>
        private void CameraButton_Clicked(object sender, EventArgs e)
        {
            _entry.Unfocus();
            // Returns the viewfinder to previewing so the installer can retake the photo.
            _viewfinder.Reset();
        }

        #endregion
    }
}
