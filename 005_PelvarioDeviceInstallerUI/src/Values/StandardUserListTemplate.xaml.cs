using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
    [XamlFilePath("Values/Templates/StandardUserListTemplate.xaml")]
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class StandardUserListTemplate : DataTemplate
    {
    }
}
