using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values {
    [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class Templates : ResourceDictionary {
    }
}
