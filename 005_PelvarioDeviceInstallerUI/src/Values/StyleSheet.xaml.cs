using Xamarin.Forms.Xaml;
namespace Pelvario.DeviceInstaller.UI.Values
{
    [XamlFilePath("Values/StyleSheet.xaml")]
    public partial class StyleSheet
    {
    }
}
