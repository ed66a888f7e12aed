/*
 * Keeps a swipe view clipped to its own bounds with rounded corners.
 */
using Xamarin.Forms;
using Xamarin.Forms.Shapes;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A swipe view clipped to rounded corners of <see cref="CornerRadius"/>.
    /// </summary>
    public class RoundedSwipeView : SwipeView
    {
        public static readonly BindableProperty CornerRadiusProperty = BindableProperty.Create(nameof(CornerRadius), typeof(double), typeof(RoundedSwipeView), 0d);

        public double CornerRadius
        {
            get => (double)GetValue(CornerRadiusProperty);
            set => SetValue(CornerRadiusProperty, value);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            // The clip is rebuilt only here, so a changed CornerRadius shows at the next size
            // allocation. For example, a 300 by 80 view with radius 12 is clipped to a 300 by 80
            // rectangle with 12-unit corners.
            Clip = new RoundRectangleGeometry(new CornerRadius(CornerRadius), new Rect(0, 0, width, height));
        }
    }
}
