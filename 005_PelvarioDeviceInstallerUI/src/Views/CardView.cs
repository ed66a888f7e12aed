using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A card: a framed, shadowed box around its content. Its look comes from the frame's defaults
    /// and the page's styles (e.g. CardView_Popup), so nothing is set here that a style could not
    /// override.
    /// </summary>
    public class CardView : Frame
    {
    }
}
