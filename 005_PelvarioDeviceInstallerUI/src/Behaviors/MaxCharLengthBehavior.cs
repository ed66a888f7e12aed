/*
 * Listens to the entry's TextChanged event while attached, and shortens any longer text by writing
 * the cut string back to Text.
 */
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Behaviors
{
    /// <summary>
    /// Cuts an entry's text to <see cref="MaxLength"/> characters as it is typed or set.
    /// </summary>
    public class MaxCharLengthBehavior : Behavior<Entry>
    {
        /// <summary>
        /// Defaults to int.MaxValue, so nothing is cut until a limit is set or bound.
        /// </summary>
        public static readonly BindableProperty MaxLengthProperty = BindableProperty.Create(nameof(MaxLength), typeof(int), typeof(MaxCharLengthBehavior), int.MaxValue);

        public int MaxLength
        {
            get => (int)GetValue(MaxLengthProperty);
            set => SetValue(MaxLengthProperty, value);
        }

        protected override void OnAttachedTo(Entry entry)
        {
            base.OnAttachedTo(entry);
            entry.TextChanged += Entry_TextChanged;
        }

        protected override void OnDetachingFrom(Entry entry)
        {
            entry.TextChanged -= Entry_TextChanged;
            base.OnDetachingFrom(entry);
        }

        private void Entry_TextChanged(object sender, TextChangedEventArgs e)
        {
            // A null text compares false and is left alone; with MaxLength 4, "abcde" becomes
            // "abcd", whose own TextChanged then passes unchanged.
            if (e.NewTextValue?.Length > MaxLength)
                ((Entry)sender).Text = e.NewTextValue.Substring(0, MaxLength);
        }
    }
}
