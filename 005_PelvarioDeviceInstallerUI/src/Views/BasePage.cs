using Pelvario.DeviceInstaller.UI.ViewModels;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// Base of the app's pages: tells its view model when the page appears and disappears.
    /// </summary>
    public class BasePage : ContentPage
    {
        protected override void OnAppearing()
        {
            base.OnAppearing();
            (BindingContext as BaseViewModel)?.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            (BindingContext as BaseViewModel)?.OnDisappearing();
            base.OnDisappearing();
        }
    }
}
