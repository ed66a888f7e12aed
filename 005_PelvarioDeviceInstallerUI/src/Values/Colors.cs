using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Values
{
    /// <summary>
    /// The app's colours, as resources (Color_*) and, for code that draws, as static values.
    /// </summary>
    public class Colors : ResourceDictionary
    {
        public static readonly Color Confidence_Low = Color.FromHex("#E53935");
        public static readonly Color Confidence_Medium = Color.FromHex("#FFB300");
        public static readonly Color Confidence_High = Color.FromHex("#43A047");

        public Colors()
        {
            Add("Color_Primary", Color.FromHex("#0B7A8A"));
            Add("Color_Primary_Dark", Color.FromHex("#075763"));
            Add("Color_Text_Alt", Color.FromHex("#8A959E"));
            Add("Color_NavBar", Color.FromHex("#0B3B47"));
        }
    }
}
