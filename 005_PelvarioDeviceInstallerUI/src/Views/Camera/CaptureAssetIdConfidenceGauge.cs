/*
 * Draws a three-segment confidence gauge on a SkiaSharp canvas and highlights the segment for the
 * bound ConfidenceLevel. Each change to ConfidenceLevel invalidates the surface, and
 * OnPaintSurface rebuilds the whole drawing. It scales layout units to pixels, parses the three
 * SVG path strings and paints every segment in translucent gray. It then paints the selected
 * segment in its level colour with a layered drop shadow and writes a rotated, localized label at
 * the centre of each segment. ConfidenceLevel.None has no segment, so at None only gray segments
 * and dimmed labels appear.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Values;
using Pelvario.DeviceInstaller.UI.Values.Enums;
using SkiaSharp;
using SkiaSharp.Views.Forms;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views.Camera
{
    public class CaptureAssetIdConfidenceGauge : SKCanvasView
    {
        private readonly ILocalizationService _localizationService;

        /// <summary>
        /// The change callback is what triggers a repaint; OnPaintSurface reads the current value
        /// each time it draws.
        /// </summary>
        public static readonly BindableProperty ConfidenceLevelProperty = BindableProperty.Create(
            nameof(ConfidenceLevel),
            typeof(ConfidenceLevel),
            typeof(CaptureAssetIdConfidenceGauge),
            ConfidenceLevel.None,
            BindingMode.OneWay,
            propertyChanged: OnConfidenceLevelPropertyChanged);

        /// <summary>
        /// SVG path data for the three segments, parsed again on every paint; their bounds also
        /// position the labels.
        /// </summary>
        private const string LowPillPath = "M 17.2115041 71 C 19.831577600000003 71 21.9912451 69.0058363 22.237602600000002 66.4135239 C 23.4330427 53.7711084 29.5364509 42.0469916 39.2221406 33.7501869 C 41.1960302 32.059112 41.5857598 29.1727433 40.0914597 27.0521253 L 33.1136841 17.1455377 C 31.4214902 14.742906699999999 28.0199382 14.2802447 25.749207900000002 16.153975699999997 C 10.800149000000001 28.4822628 1.4910633000000004 46.3564727 0.014937099999999148 65.5985964 C -0.20920789999999911 68.5120625 2.1180635000000017 71 5.058199900000002 71 L 17.2115041 71 Z ";
        private const string MedPillPath = "M 70.4942604 22.402434200000002 C 77.3153158 22.402434200000002 83.9490834 23.8280436 90.071795 26.5753967 C 92.234569 27.545829400000002 94.76594 26.806549099999998 96.121783 24.8300434 L 103.095259 14.6532285 C 104.844605 12.098332800000001 103.969932 8.5231079 101.223379 7.1647058 C 91.7006 2.4551030999999988 81.2563257 0 70.4942604 0 C 59.7361801 0 49.2958909 2.4530664999999985 39.7770968 7.158595999999999 C 37.0315398 8.515979900000001 36.1548743 12.091204699999999 37.9042205 14.6461005 L 44.8757036 24.823933699999998 C 46.2315465 26.8014576 48.761922 27.540737999999997 50.92469560000001 26.5713235 C 57.045414699999995 23.826006999999997 63.67619379999999 22.402434200000002 70.4942604 22.402434200000002 ";
        private const string HighPillPath = "M 124.78156999999999 71 L 136.94537 71 C 139.882818 71 142.20834 68.5138243 141.985178 65.6030817 C 140.509891 46.3600619 131.200737 28.4840873 116.25297499999999 16.1525757 C 113.984001 14.2816708 110.584075 14.7423711 108.893704 17.143231900000004 L 101.908052 27.055816 C 100.414588 29.1746359 100.804363 32.0592822 102.775452 33.7485167 C 112.461254 42.0471443 118.56436 53.7734222 119.759938 66.4170859 C 120.005315 69.0076469 122.16321300000001 71 124.78156999999999 71";

        private static void OnConfidenceLevelPropertyChanged(BindableObject bindable, object oldValue, object newValue)
        {
            // The static callback receives any BindableObject, so it checks the type before
            // casting to this gauge.
            if (!(bindable is CaptureAssetIdConfidenceGauge gauge))
            {
                return;
            }

            gauge.InvalidateSurface();
        }

        public ConfidenceLevel ConfidenceLevel
        {
            get => (ConfidenceLevel)GetValue(ConfidenceLevelProperty);
            set => SetValue(ConfidenceLevelProperty, value);
        }

        public CaptureAssetIdConfidenceGauge(ILocalizationService localizationService)
        {
            _localizationService = localizationService;

            // Default size in device-independent units; the drawing uses these units and is scaled
            // to pixels in OnPaintSurface.
            base.HeightRequest = 71;
            base.WidthRequest = 142;
        }

        /// <summary>
        /// Lets the view be created without arguments, such as from XAML, by resolving the
        /// localization service through DependencyService.
        /// </summary>
        public CaptureAssetIdConfidenceGauge()
            : this(DependencyService.Resolve<ILocalizationService>()) { }

        protected override void OnPaintSurface(SKPaintSurfaceEventArgs e)
        {
            base.OnPaintSurface(e);

            var canvas = e.Surface.Canvas;

            canvas.Clear();
            // Saves the untransformed state so the matching Restore at the end undoes the scale.
            canvas.Save();

            // Ratio of surface pixels to layout units; e.g. a view 142 units wide on a 426-pixel
            // surface gives scale 3. A Width of 0 yields scale 0 instead of a division by zero.
            var scale = (Width == 0 ? 0 : e.Info.Width / Width);

            canvas.Scale((float)scale);

            using var lowPath = SKPath.ParseSvgPathData(LowPillPath);
            using var medPath = SKPath.ParseSvgPathData(MedPillPath);
            using var highPath = SKPath.ParseSvgPathData(HighPillPath);

            // There is no entry for None, which makes both the colored pass and the label pass
            // skip that level.
            var paths = new Dictionary<ConfidenceLevel, SKPath>()
            {
                { ConfidenceLevel.Low, lowPath },
                { ConfidenceLevel.Medium, medPath },
                { ConfidenceLevel.High, highPath },
            };

            // Draw gray paths
            using (var paint = new SKPaint
            {
                Color = SKColor.Parse("#ECECEC").WithAlpha(128),
                Style = SKPaintStyle.Fill,
                IsAntialias = true
            })
            {
                foreach (var path in paths.Values)
                {
                    canvas.DrawPath(path, paint);
                }
            }

            // Draw colored paths
            {
                // Fails for None, so no segment is colored.
                if (paths.TryGetValue(ConfidenceLevel, out var path))
                {
                    var color = SKColor.Empty;

                    switch (ConfidenceLevel)
                    {
                        case ConfidenceLevel.Low: color = Colors.Confidence_Low.ToSKColor(); break;
                        case ConfidenceLevel.Medium: color = Colors.Confidence_Medium.ToSKColor(); break;
                        case ConfidenceLevel.High: color = Colors.Confidence_High.ToSKColor(); break;
                    }

                    // A new drop shadow filter is built on every paint.
                    using var paint = new SKPaint
                    {
                        Color = color,
                        Style = SKPaintStyle.Fill,
                        ImageFilter = CreateDropShadow(),
                        IsAntialias = true
                    };

                    canvas.DrawPath(path, paint);
                }
            }

            // Label angles in degrees: the side labels tilt 60 degrees either way, and the middle
            // one stays level.
            var rotationDegreesMap = new Dictionary<ConfidenceLevel, float>()
            {
                { ConfidenceLevel.Low, -60 },
                { ConfidenceLevel.Medium, 0 },
                { ConfidenceLevel.High, 60 },
            };

            // Draw labels
            foreach (var level in Enum.GetValues(typeof(ConfidenceLevel)).Cast<ConfidenceLevel>())
            {
                // Iterates every enum value but draws only levels present in both maps, so None
                // gets no label.
                if (rotationDegreesMap.TryGetValue(level, out var rotation) && paths.TryGetValue(level, out var path))
                {
                    using var paint = new SKPaint
                    {
                        Color = SKColors.White.WithAlpha(128),
                        TextSize = 11,
                        Typeface = SKTypeface.FromFamilyName("OpenSans-SemiBold"),
                        IsAntialias = true,
                    };

                    // The selected level's label is opaque white; the others stay half
                    // transparent.
                    if (ConfidenceLevel == level)
                    {
                        paint.Color = SKColors.White;
                    }

                    // Saved per label so each translation and rotation is undone before the next
                    // label is drawn.
                    canvas.Save();

                    var bounds = path.Bounds;

                    // Moves the origin to the centre of the segment's bounding box, so the label
                    // rotates about that point.
                    canvas.Translate(bounds.Left + (bounds.Width / 2), bounds.Top + (bounds.Height / 2));
                    canvas.RotateDegrees(rotation);
                    // Looks up keys such as ConfidenceGauge_Low; a null result draws empty text.
                    var text = _localizationService.GetString($"ConfidenceGauge_{level}") ?? string.Empty;
                    var size = SKRect.Empty;
                    paint.MeasureText(text, ref size);
                    // Centres the text horizontally and drops the baseline by a quarter of the
                    // measured height; e.g. text measuring 30 by 8 is drawn at (-15, 2).
                    canvas.DrawText(text, new SKPoint(-(size.Width / 2), size.Height / 4), paint);

                    canvas.Restore();
                }
            }

            canvas.Restore();
        }

        /// <summary>
        /// Composes three black drop shadows at alpha 16 with offsets (0,0), (0,2) and (0,1) and
        /// blurs of 2, 2 and 3. Each one draws shadow and foreground, so the result stacks all
        /// three shadows under the filled segment.
        /// </summary>
        SKImageFilter CreateDropShadow()
        {
            var color = SKColors.Black.WithAlpha(16);

            return SKImageFilter.CreateCompose(
                SKImageFilter.CreateDropShadow(0f, 0f, 2f, 2f, color, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground),
                SKImageFilter.CreateCompose(
                    SKImageFilter.CreateDropShadow(0f, 2f, 2f, 2f, color, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground),
                    SKImageFilter.CreateDropShadow(0f, 1f, 3f, 3f, color, SKDropShadowImageFilterShadowMode.DrawShadowAndForeground))
            );
        }
    }
}
