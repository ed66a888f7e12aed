using System.Windows.Input;
using Rg.Plugins.Popup.Contracts;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages.Popups
{
    /// <summary>
    /// A <see cref="ConfirmPopupPage"/> with a picture under its text; <see cref="OkayCommand"/> runs
    /// on confirm.
    /// </summary>
    public class ImagePopupPage : ConfirmPopupPage
    {
        public new delegate ImagePopupPage Factory();

        private readonly Image _image = new Image { HeightRequest = 160 };
        private string _imageName;

        public ImagePopupPage(IPopupNavigation popupNavigation) : base(popupNavigation)
        {
            Layout.Children.Add(_image);
        }

        /// <summary>
        /// The picture's resource name, e.g. "e5_activation".
        /// </summary>
        public string Image
        {
            get => _imageName;
            set => _image.Source = _imageName = value;
        }

        public ICommand OkayCommand { get => ConfirmCommand; set => ConfirmCommand = value; }
    }
}
