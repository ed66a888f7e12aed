/*
 * Code-behind constructor for a resource dictionary whose entries are declared in compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    [XamlFilePathAttribute("Values\\Templates.xaml")]
    public partial class Templates : Xamarin.Forms.ResourceDictionary
    {
        public Templates()
        {
            // Loads the entries from Templates.xaml; without this call the dictionary stays empty.
            InitializeComponent();
        }
    }
}
