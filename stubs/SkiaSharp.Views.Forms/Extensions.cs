// Stands in for SkiaSharp.Views.Forms' Extensions: the Xamarin.Forms to SkiaSharp colour conversion.
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>Conversions between Xamarin.Forms and SkiaSharp types.</summary>
    public static class Extensions
    {
        /// <summary>The SkiaSharp colour of a Xamarin.Forms colour.</summary>
        public static SKColor ToSKColor(this Color color)
        {
            return new SKColor((byte)(color.R * 255), (byte)(color.G * 255), (byte)(color.B * 255), (byte)(color.A * 255));
        }
    }
}
