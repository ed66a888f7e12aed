/*
 * Lets the Templates resource dictionary be created with a parameterless constructor that loads
 * its resources from compiled XAML.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using System.Diagnostics.CodeAnalysis;
using Xamarin.Forms.Internals;

namespace Pelvario.DeviceInstaller.UI.Values {
    [Xamarin.Forms.Xaml.XamlFilePathAttribute("Values\\Templates.xaml")]
    [Xamarin.Forms.Xaml.XamlCompilationAttribute(Xamarin.Forms.Xaml.XamlCompilationOptions.Compile)]
    public partial class Templates : Xamarin.Forms.ResourceDictionary {
        
        public Templates() {
            // Without this call the dictionary stays empty of the entries declared in
            // Values\Templates.xaml.
            this.InitializeComponent();
        }
    }
}
