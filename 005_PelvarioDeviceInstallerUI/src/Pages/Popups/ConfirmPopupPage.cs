/*
 * Builds a confirmation popup in code and turns the user's answer into a Task<bool>. The confirm
 * button, the cancel button and the back button all go through Close, which records the answer
 * once and pops the popup. The answer is delivered only in OnDisappearing. That means its command
 * runs, and the task completes, after the popup has left the screen. Subclasses add views to the
 * text stack and relabel or hide the buttons.
 */
using System.Threading.Tasks;
using System.Windows.Input;
using Pelvario.DeviceInstaller.UI.Extensions;
using Pelvario.DeviceInstaller.UI.Views;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.Pages.Popups
{
    /// <summary>
    /// A popup asking the user to confirm: a heading, a text, and a confirm and a cancel button (an
    /// empty <see cref="CancelButton"/> hides that one). Closing it runs the command of the answer
    /// and completes <see cref="Task"/> with true for confirm, false for cancel or back.
    /// </summary>
    public class ConfirmPopupPage : PopupPage
    {
        public delegate ConfirmPopupPage Factory();

        private readonly IPopupNavigation _popupNavigation;
        private readonly TaskCompletionSource<bool> _tcs = new TaskCompletionSource<bool>();
        private readonly Label _heading = new Label();
        private readonly Label _body = new Label();
        private readonly Button _confirm = new Button();
        private readonly Button _cancel = new Button();
        /// <summary>
        /// Set by the first Close. A second tap or back press while the pop is still running then
        /// does nothing.
        /// </summary>
        private bool _closing;
        /// <summary>
        /// The answer that Close records and OnDisappearing reads. It stays false unless confirm
        /// was tapped, so a popup closed any other way counts as cancelled.
        /// </summary>
        private bool _confirmed;

        public ConfirmPopupPage(IPopupNavigation popupNavigation)
        {
            _popupNavigation = popupNavigation;
            // With this off, tapping the background does not close the popup. It ends through a
            // button or the back button.
            CloseWhenBackgroundIsClicked = false;

            _heading.SetDynamicResource(StyleProperty, "Label_Heading_Popup");
            _confirm.SetDynamicResource(StyleProperty, "Button_Link_Popup");
            _cancel.SetDynamicResource(StyleProperty, "Button_Link_Popup");
            // The default labels come from the resource lookup. Setting CancelButton here also
            // makes the cancel button visible until a caller sets it empty.
            ConfirmButton = Translate("Button_Okay");
            CancelButton = Translate("Button_Cancel");
            _confirm.Clicked += async (sender, e) => await Close(true);
            _cancel.Clicked += async (sender, e) => await Close(false);

            Layout = new StackLayout { Children = { _heading, _body } };
            Layout.SetDynamicResource(StyleProperty, "StackLayout_Popup");
            var card = new CardView
            {
                VerticalOptions = LayoutOptions.Center,
                Margin = new Thickness(16),
                Content = new StackLayout { Children = { Layout, new StackLayout { Orientation = StackOrientation.Horizontal, HorizontalOptions = LayoutOptions.End, Children = { _cancel, _confirm } } } }
            };
            card.SetDynamicResource(StyleProperty, "CardView_Popup");
            Content = card;
        }

        public string Heading { get => _heading.Text; set => _heading.Text = value; }

        public string Body { get => _body.Text; set => _body.Text = value; }

        public string ConfirmButton { get => _confirm.Text; set => _confirm.Text = value; }

        public string CancelButton
        {
            get => _cancel.Text;
            set
            {
                _cancel.Text = value;
                // Null or empty text hides the cancel button. SimplePopupPage sets it to empty to
                // get a popup with one button.
                _cancel.IsVisible = !string.IsNullOrEmpty(value);
            }
        }

        public ICommand ConfirmCommand { get; set; }

        public ICommand CancelCommand { get; set; }

        /// <summary>
        /// Completes when the popup closes: true when confirmed.
        /// </summary>
        public Task<bool> Task => _tcs.Task;

        /// <summary>
        /// The stack of heading and text, which subclasses add to.
        /// </summary>
        protected StackLayout Layout { get; }

        private async Task Close(bool confirmed)
        {
            if (_closing) return;
            _closing = true;
            _confirmed = confirmed;
            // Only the pop happens here. The command and the task's result wait for
            // OnDisappearing.
            await _popupNavigation.PopAsync();
        }

        protected override bool OnBackButtonPressed()
        {
            // Close runs without being awaited. Returning true stops the platform from handling
            // back itself, so the popup leaves only through Close.
            _ = Close(false);
            return true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Once the task is complete, a later OnDisappearing returns early. The answer's
            // command therefore runs at most once.
            if (_tcs.Task.IsCompleted) return;
            (_confirmed ? ConfirmCommand : CancelCommand)?.Execute(null);
            // The command runs before the task completes. For example, a confirm tap executes
            // ConfirmCommand, and then code awaiting Task receives true.
            _tcs.TrySetResult(_confirmed);
        }

        /// <summary>
        /// Looks up a resource key through the same markup extension the XAML uses, passing no
        /// service provider.
        /// </summary>
        private static string Translate(string key) => new TranslateExtension { Key = key }.ProvideValue(null);
    }
}
