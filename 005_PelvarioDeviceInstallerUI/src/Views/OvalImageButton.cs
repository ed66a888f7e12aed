using System;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A round image button (the floating action button).
    /// </summary>
    public class OvalImageButton : ImageButton
    {
        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);
            CornerRadius = (int)(Math.Min(width, height) / 2);
        }
    }
}
