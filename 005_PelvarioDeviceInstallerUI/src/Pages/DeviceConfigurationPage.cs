/*
 * Builds a page in code that shows the scanned unit's serial, model and board numbers, its network
 * ID and join key, a status line and a read button. Each is bound by path to the view model in the
 * binding context. The page also passes its appearing and disappearing on to that view model.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.ViewModels;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages
{
    /// <summary>
    /// The scanned unit's info and network settings (shown through GenericPage).
    /// </summary>
    public class DeviceConfigurationPage : ContentPage
    {
        public DeviceConfigurationPage(ILocalizationService localizationService)
        {
            Title = localizationService.GetString("DeviceConfiguration_Title");
            // Every path is resolved against the binding context at run time. A view model without
            // one of these properties leaves that label blank.
            Content = new StackLayout
            {
                Padding = 16,
                Children =
                {
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Serial"), "UnitInfo.SerialNumber"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Model"), "UnitInfo.Model"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Board"), "UnitInfo.BoardNumber"),
                    PageViews.Field(localizationService.GetString("DeviceConfiguration_Label_NetworkId"), "NetworkId"),
                    PageViews.Field(localizationService.GetString("DeviceConfiguration_Label_JoinKey"), "JoinKey"),
                    PageViews.Bound(new Label(), "Status"),
                    PageViews.Button(localizationService.GetString("DeviceConfiguration_Button_Read"), "Read"),
                }
            };
        }

        /// <summary>
        /// The "as" cast with ?. skips the call when the binding context is not yet set or is not a
        /// BaseViewModel.
        /// </summary>
        protected override void OnAppearing() => (BindingContext as BaseViewModel)?.OnAppearing();

        protected override void OnDisappearing() => (BindingContext as BaseViewModel)?.OnDisappearing();
    }
}
