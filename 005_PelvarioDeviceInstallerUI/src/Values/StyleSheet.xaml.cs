/*
 * Loads the style resources declared in the paired XAML on construction.
 */
using Xamarin.Forms.Xaml;
namespace Pelvario.DeviceInstaller.UI.Values
{
    public partial class StyleSheet
    {
        public StyleSheet() => InitializeComponent();
    }
}
