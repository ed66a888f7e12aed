/*
 * Lets the user choose which side of the rail car a BogieIQ goes on. When the view model raises
 * InstallSideSet, it pushes the bogie position page with the chosen side. The serial number and
 * asset name kept from construction go along with it.
 */
using System;
using Pelvario.DeviceInstaller.UI.ViewModels.Devices;
using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    /// <summary>
    /// Picks the side of the rail car a BogieIQ is installed on, then goes on to its bogie position.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetInstallSidePage : BasePage
    {
        public delegate SetInstallSidePage Factory(string serialNumber, string assetName);

        private readonly SetBogieIDPage.Factory _setBogieIdPageFactory;
        private readonly string _serialNumber;
        /// <summary>
        /// The serial number and asset name are kept only to hand on to the next page. The view
        /// model is given the serial number alone.
        /// </summary>
        private readonly string _assetName;

        public SetInstallSidePage(SetInstallSideViewModel.Factory viewModelFactory, SetBogieIDPage.Factory setBogieIdPageFactory, string serialNumber, string assetName)
        {
            _setBogieIdPageFactory = setBogieIdPageFactory;
            _serialNumber = serialNumber;
            _assetName = assetName;

            InitializeComponent();
            BindingContext = ViewModel = viewModelFactory(serialNumber);
            ViewModel.InstallSideSet += ViewModel_InstallSideSet;
        }

        public SetInstallSideViewModel ViewModel { get; }

        /// <summary>
        /// InstallSide is read when the event fires, so the next page gets the side as it stands at
        /// that moment. The handler is async void because it matches the event handler signature.
        /// </summary>
        private async void ViewModel_InstallSideSet(object sender, EventArgs e)
            => await Navigation.PushAsync(_setBogieIdPageFactory(ViewModel.InstallSide, _serialNumber, _assetName));
    }
}
