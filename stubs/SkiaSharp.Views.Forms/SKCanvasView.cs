// Stands in for SkiaSharp.Views.Forms' SKCanvasView (package SkiaSharp.Views.Forms). Where the package's
// platform renderer paints into the phone's window, this view paints into an offscreen SKSurface of its
// size: each InvalidateSurface, and each new size, raises PaintSurface with that surface.
using System;
using Xamarin.Forms;

namespace SkiaSharp.Views.Forms
{
    /// <summary>A view whose content is painted with SkiaSharp in <see cref="PaintSurface"/>.</summary>
    public class SKCanvasView : View
    {
        /// <summary>Raised when the view paints its surface.</summary>
        public event EventHandler<SKPaintSurfaceEventArgs> PaintSurface;

        /// <summary>The size in pixels of the surface last painted.</summary>
        public SKSize CanvasSize { get; private set; }

        /// <summary>Paints the view's surface again.</summary>
        public void InvalidateSurface()
        {
            // Laid out, the view paints at its size; before layout, at the size it requests.
            int width = (int)Math.Ceiling(Width > 0 ? Width : WidthRequest);
            int height = (int)Math.Ceiling(Height > 0 ? Height : HeightRequest);
            if (width <= 0 || height <= 0)
            {
                return;
            }

            var info = new SKImageInfo(width, height);
            using (SKSurface surface = SKSurface.Create(info))
            {
                CanvasSize = new SKSize(width, height);
                OnPaintSurface(new SKPaintSurfaceEventArgs(surface, info));
            }
        }

        /// <summary>Raises <see cref="PaintSurface"/>.</summary>
        protected virtual void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            PaintSurface?.Invoke(this, e);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            InvalidateSurface();
        }
    }

    /// <summary>The surface to paint, with its size and colour layout.</summary>
    public class SKPaintSurfaceEventArgs : EventArgs
    {
        public SKPaintSurfaceEventArgs(SKSurface surface, SKImageInfo info)
        {
            Surface = surface;
            Info = info;
        }

        /// <summary>The surface to paint on.</summary>
        public SKSurface Surface { get; }

        /// <summary>The surface's size and colour layout.</summary>
        public SKImageInfo Info { get; }
    }
}
