using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A web view whose platform renderer also shows PDF documents.
    /// </summary>
    public class PDFWebView : WebView
    {
    }
}
