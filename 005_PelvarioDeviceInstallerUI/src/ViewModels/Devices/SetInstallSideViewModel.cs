/*
 * Lets the user choose the left or right side for installing a device, showing a check image on
 * the tapped side, and reports the choice once confirmed. SelectedSide supplies the string
 * constants that this class and SetBogieIDViewModel compare against. ImageTappedCommand records
 * the side. SetInstallSideCommand then raises InstallSideSet, or shows a missing-side popup while
 * the side is still None.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Repositories;
using Pelvario.DeviceInstaller.UI.Pages;
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Pelvario.DeviceInstaller.UI.Resources;
using Pelvario.DeviceInstaller.UI.Services;
using Rg.Plugins.Popup.Contracts;
using Serilog;
using System;
using System.Threading.Tasks;
using System.Windows.Input;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels.Devices
{
    /// <summary>
    /// Side values are plain strings, compared by content with == wherever they are checked.
    /// </summary>
    public class SelectedSide
    {
        public static string None = "None";
        public static string Left = "Left";
        public static string Right = "Right";
    }

    public class SetInstallSideViewModel : BaseViewModel
    {
        private String _installSide = SelectedSide.None;
        /// <summary>
        /// Readers get the side recorded by ImageTapped. That method writes the backing field, so
        /// no change notification is raised for InstallSide.
        /// </summary>
        public string InstallSide { get => _installSide; private set => SetProperty(ref _installSide, value); }

        public event EventHandler InstallSideSet;

        private ImageSource _leftImageSource;
        public ImageSource LeftImageSource
        {
            get => _leftImageSource;
            set => SetProperty(ref _leftImageSource, value);
        }

        private ImageSource _rightImageSource;
        public ImageSource RightImageSource
        {
            get => _rightImageSource;
            set => SetProperty(ref _rightImageSource, value);
        }

        private string _serialNumber;
        public string SerialNumber
        {
            get => _serialNumber;
            set => SetProperty(ref _serialNumber, value);
        }


        public SetInstallSideViewModel(String serialNumber)
        {
            ImageTappedCommand = new Command<String>(ImageTapped);

            // Both sides start unchecked, matching the initial None side.
            LeftImageSource = ImageSource.FromFile("white_nocheck.png");
            RightImageSource = ImageSource.FromFile("white_nocheck.png");

            SetInstallSideCommand = new Command(SetInstallSide);

            SerialNumber = serialNumber;
        }

        private void ImageTapped(string tappedSide)
        {
            // Only the exact string "left" selects Left; any other command parameter, including
            // null, selects Right. The tapped side gets the check image and the other side is
            // reset.
            if (tappedSide == "left")
            {
                LeftImageSource = ImageSource.FromFile("yellow_check.png");
                RightImageSource = ImageSource.FromFile("white_nocheck.png");
                _installSide = SelectedSide.Left;
            }
            else
            {
                RightImageSource = ImageSource.FromFile("yellow_check.png");
                LeftImageSource = ImageSource.FromFile("white_nocheck.png");
                _installSide = SelectedSide.Right;
            }
        }

        private void SetInstallSide()
        {
            // InstallSideSet carries null args, so listeners read InstallSide to learn the choice.
            if (_installSide != SelectedSide.None)
            {
                InstallSideSet(this, null);
            }
            else
            {
                // With no side tapped yet, a popup asks the user to choose one.
                ShowAlert_NoSide();
            }
        }

        public ICommand SetInstallSideCommand
        {
            get; set;
        }
        public ICommand ImageTappedCommand
        {
            get; set;
        }

        public delegate SetInstallSideViewModel Factory(
            String serialNumber
        );


        /// <summary>
        /// Resolves the popup services from DependencyService and passes them to the overload
        /// below.
        /// </summary>
        internal Task ShowAlert_NoSide()
        {
            return ShowAlert_NoSide(
                Xamarin.Forms.DependencyService.Resolve<IPopupNavigation>(),
                Xamarin.Forms.DependencyService.Resolve<ILocalizationService>(),
                Xamarin.Forms.DependencyService.Resolve<SimplePopupPage.Factory>()
            );
        }

        internal async Task ShowAlert_NoSide(
            IPopupNavigation popupNavigation,
            ILocalizationService localizationService,
            SimplePopupPage.Factory popupFactory)
        {
            var popup = popupFactory();

            popup.Heading = localizationService.GetString("SetInstallSide_Missing_Side_Header");
            popup.Body = localizationService.GetString("SetInstallSide_Missing_Side");
            popup.Button = localizationService.GetString("Button_Okay");

            await popupNavigation.PushAsync(popup);
        }
    }
}
