using Rg.Plugins.Popup.Contracts;

namespace Pelvario.DeviceInstaller.UI.Pages.Popups
{
    /// <summary>
    /// A message popup with one button (<see cref="Button"/>, "OK" unless set).
    /// </summary>
    public class SimplePopupPage : ConfirmPopupPage
    {
        public new delegate SimplePopupPage Factory();

        public SimplePopupPage(IPopupNavigation popupNavigation) : base(popupNavigation)
        {
            CancelButton = string.Empty;
        }

        public string Button { get => ConfirmButton; set => ConfirmButton = value; }
    }
}
