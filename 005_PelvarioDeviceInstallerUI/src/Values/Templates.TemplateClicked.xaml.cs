/*
 * Declares a TemplateClicked event whose handlers receive an int argument.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Values
{
    public partial class Templates : ResourceDictionary
    {
        public event System.EventHandler<int> TemplateClicked;
    }
}
