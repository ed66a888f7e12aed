/*
 * Builds the activation page for the scanned unit in code. It shows the unit's serial number and
 * model, a status line and an activate button. Each of these is bound by path to the view model
 * set as the page's binding context.
 */
using Pelvario.DeviceInstaller.Services;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages
{
    /// <summary>
    /// Activates the scanned unit (shown through GenericPage).
    /// </summary>
    public class CommissionNewDevicePage : ContentPage
    {
        public CommissionNewDevicePage(ILocalizationService localizationService)
        {
            Title = localizationService.GetString("CommissionNewDevice_Title");
            // The paths resolve against that binding context when the page runs. A view model
            // without "UnitInfo", "Status" or "Activate" leaves the matching view empty, or the
            // button with no command, and raises no error.
            Content = new StackLayout
            {
                Padding = 16,
                Children =
                {
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Serial"), "UnitInfo.SerialNumber"),
                    PageViews.Field(localizationService.GetString("TagScanning_Label_Model"), "UnitInfo.Model"),
                    PageViews.Bound(new Label(), "Status"),
                    PageViews.Button(localizationService.GetString("CommissionNewDevice_Button_Activate"), "Activate"),
                }
            };
        }
    }
}
