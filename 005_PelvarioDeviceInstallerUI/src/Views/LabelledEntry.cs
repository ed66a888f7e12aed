using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// An entry with a caption (<see cref="Label"/>), which the platform draws above the text.
    /// </summary>
    public class LabelledEntry : Entry
    {
        public static readonly BindableProperty LabelProperty = BindableProperty.Create(nameof(Label), typeof(View), typeof(LabelledEntry),
            propertyChanged: (bindable, oldValue, newValue) => { if (newValue is View label) label.Parent = (Element)bindable; });

        public View Label
        {
            get => (View)GetValue(LabelProperty);
            set => SetValue(LabelProperty, value);
        }
    }
}
