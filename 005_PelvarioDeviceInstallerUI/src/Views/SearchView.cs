/*
 * Composes a search box from an entry and two image buttons in one row, forwarding its own
 * bindable properties to them. Text flows two ways: from a bound property, through this view, to
 * the entry. So typing and clearing both reach the binding's source. Return and the right icon
 * hand their commands straight to the entry and the button, while the clear button runs its own
 * handler.
 */
using System.Windows.Input;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Views
{
    /// <summary>
    /// A search box: an entry that runs <see cref="ReturnCommand"/> on return, a clear button that
    /// empties it and runs <see cref="ClearCommand"/>, and an icon button on the right running
    /// <see cref="RightIconCommand"/> (e.g. scan a barcode).
    /// </summary>
    public class SearchView : ContentView
    {
        /// <summary>
        /// Text binds two-way by default, so a plain binding in a page writes typed text back to
        /// the view model.
        /// </summary>
        public static readonly BindableProperty TextProperty = BindableProperty.Create(nameof(Text), typeof(string), typeof(SearchView), null, BindingMode.TwoWay);
        public static readonly BindableProperty PlaceholderProperty = BindableProperty.Create(nameof(Placeholder), typeof(string), typeof(SearchView));
        public static readonly BindableProperty ReturnCommandProperty = BindableProperty.Create(nameof(ReturnCommand), typeof(ICommand), typeof(SearchView));
        public static readonly BindableProperty ClearCommandProperty = BindableProperty.Create(nameof(ClearCommand), typeof(ICommand), typeof(SearchView));
        public static readonly BindableProperty RightIconImageSourceProperty = BindableProperty.Create(nameof(RightIconImageSource), typeof(ImageSource), typeof(SearchView));
        public static readonly BindableProperty RightIconCommandProperty = BindableProperty.Create(nameof(RightIconCommand), typeof(ICommand), typeof(SearchView));
        public static readonly BindableProperty KeyboardProperty = BindableProperty.Create(nameof(Keyboard), typeof(Keyboard), typeof(SearchView), Keyboard.Default);

        private readonly Entry _entry;

        public SearchView()
        {
            _entry = new Entry { ReturnType = ReturnType.Search };
            // The entry is bound to this view's Text rather than to the binding context, so the
            // outer binding sees the entry's text through Text.
            _entry.SetBinding(Entry.TextProperty, new Binding(nameof(Text), BindingMode.TwoWay, source: this));
            _entry.SetBinding(Entry.PlaceholderProperty, new Binding(nameof(Placeholder), source: this));
            // Return runs ReturnCommand through the entry itself, with the entry's own
            // ReturnCommandParameter, which is not set here.
            _entry.SetBinding(Entry.ReturnCommandProperty, new Binding(nameof(ReturnCommand), source: this));
            _entry.SetBinding(InputView.KeyboardProperty, new Binding(nameof(Keyboard), source: this));

            var clear = new ImageButton { Source = "close", BackgroundColor = Color.Transparent };
            // Clearing sets Text first, which empties the entry through the binding. It then runs
            // ClearCommand with a null parameter, but only if a command is set and it can execute.
            clear.Clicked += (sender, e) =>
            {
                Text = string.Empty;
                if (ClearCommand?.CanExecute(null) == true) ClearCommand.Execute(null);
            };

            var rightIcon = new ImageButton { BackgroundColor = Color.Transparent };
            rightIcon.SetBinding(ImageButton.SourceProperty, new Binding(nameof(RightIconImageSource), source: this));
            rightIcon.SetBinding(ImageButton.CommandProperty, new Binding(nameof(RightIconCommand), source: this));

            // The first column takes the width left over after the two auto-sized buttons.
            var grid = new Grid { ColumnDefinitions = { new ColumnDefinition(), new ColumnDefinition { Width = GridLength.Auto }, new ColumnDefinition { Width = GridLength.Auto } } };
            grid.Children.Add(_entry, 0, 0);
            grid.Children.Add(clear, 1, 0);
            grid.Children.Add(rightIcon, 2, 0);
            Content = grid;
        }

        public string Text { get => (string)GetValue(TextProperty); set => SetValue(TextProperty, value); }

        public string Placeholder { get => (string)GetValue(PlaceholderProperty); set => SetValue(PlaceholderProperty, value); }

        public ICommand ReturnCommand { get => (ICommand)GetValue(ReturnCommandProperty); set => SetValue(ReturnCommandProperty, value); }

        public ICommand ClearCommand { get => (ICommand)GetValue(ClearCommandProperty); set => SetValue(ClearCommandProperty, value); }

        public ImageSource RightIconImageSource { get => (ImageSource)GetValue(RightIconImageSourceProperty); set => SetValue(RightIconImageSourceProperty, value); }

        public ICommand RightIconCommand { get => (ICommand)GetValue(RightIconCommandProperty); set => SetValue(RightIconCommandProperty, value); }

        public Keyboard Keyboard { get => (Keyboard)GetValue(KeyboardProperty); set => SetValue(KeyboardProperty, value); }

        /// <summary>
        /// Takes the focus (and the keyboard) from the entry.
        /// </summary>
        public new void Unfocus() => _entry.Unfocus();
    }
}
