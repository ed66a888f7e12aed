/*
 * Backs a resource dictionary defined in compiled XAML; constructing an instance loads that
 * markup's resources into it.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace Pelvario.DeviceInstaller.UI.Values
{
    [global::Xamarin.Forms.Xaml.XamlFilePathAttribute("Values\\Templates.xaml")]
    [global::Xamarin.Forms.Xaml.XamlCompilationAttribute(global::Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Templates : global::Xamarin.Forms.ResourceDictionary
    {
        
        public Templates()
        {
            // Without this call the dictionary stays empty.
            this.InitializeComponent();
        }
    }
}
