// Stands in for Rg.Plugins.Popup's PopupPage: a Xamarin.Forms ContentPage shown above the current page
// through IPopupNavigation.
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Pages
{
    /// <summary>
    /// A page shown as a popup above the current page, pushed and popped through
    /// <see cref="Contracts.IPopupNavigation"/>.
    /// </summary>
    public class PopupPage : ContentPage
    {
        /// <summary>Backs <see cref="CloseWhenBackgroundIsClicked"/>.</summary>
        public static readonly BindableProperty CloseWhenBackgroundIsClickedProperty = BindableProperty.Create(
            nameof(CloseWhenBackgroundIsClicked), typeof(bool), typeof(PopupPage), true);

        /// <summary>
        /// Whether a tap on the background outside the popup closes it (true unless set).
        /// </summary>
        public bool CloseWhenBackgroundIsClicked
        {
            get => (bool)GetValue(CloseWhenBackgroundIsClickedProperty);
            set => SetValue(CloseWhenBackgroundIsClickedProperty, value);
        }
    }
}
