/*
 * Loads this page's XAML at runtime, then looks up the element named "_root" and stores it in the
 * _root field.
 */
using Pelvario.DeviceInstaller.UI.Ioc;
using Pelvario.DeviceInstaller.UI.ViewModels.Interfaces;
using Pelvario.DeviceInstaller.UI.Views;
using Autofac;
using Xamarin.Forms.Xaml;
using IDeviceService = Pelvario.DeviceInstaller.Services.Interfaces.IDeviceService;

namespace Pelvario.DeviceInstaller.UI.Pages.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeviceDetailPage : BasePage
    {
        private void __InitComponentRuntime()
        {
            // Must run before the lookup below, because named elements exist only once the markup
            // has been loaded.
            global::Xamarin.Forms.Xaml.Extensions.LoadFromXaml(this, typeof(DeviceDetailPage));
            // The cast throws if "_root" is not a BasePage.
            _root = ((global::Pelvario.DeviceInstaller.UI.Views.BasePage)this.FindByName("_root"));
        }
    }
}
