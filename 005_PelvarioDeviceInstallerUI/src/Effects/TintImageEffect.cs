using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Effects
{
    /// <summary>
    /// Tints an image's pixels with <see cref="TintColor"/>; the platform effect registered under
    /// "DeviceInstaller.TintImageEffect" does the drawing (without one the image keeps its colours).
    /// </summary>
    public class TintImageEffect : RoutingEffect
    {
        public TintImageEffect() : base("DeviceInstaller.TintImageEffect")
        {
        }

        public Color TintColor { get; set; }
    }
}
