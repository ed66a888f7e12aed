/*
 * Lets the user edit a text label in a popup and reports the outcome through an awaitable task.
 * Confirming completes the task with the entry's text, cancelling cancels it, and either button
 * then closes the popup through the injected popup navigation.
 */
using System;
using System.Threading.Tasks;

using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Popups
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SetLabelPopupPage : PopupPage
    {
        readonly TaskCompletionSource<string>   _tcs;
        readonly IPopupNavigation               _popupNavigation;

        /// <summary>
        /// Awaiting this after a cancel throws TaskCanceledException.
        /// </summary>
        public Task<string>                     Task => _tcs.Task;

        public SetLabelPopupPage(IPopupNavigation popupNavigation, string label = null)
        {
            // synchronization
            _tcs = new TaskCompletionSource<string>();
            _popupNavigation = popupNavigation;

            InitializeComponent();

            entry.Text = label;
        }

        /**************************/

        protected override void OnAppearing()
        {
            base.OnAppearing();

            entry.Focus();
        }

        async void Cancel_Clicked(object sender, EventArgs e)
        {
            // The Try form avoids an exception if a repeated click finds the task already
            // completed.
            _tcs.TrySetCanceled();
            await _popupNavigation.PopAsync(true);
        }

        async void Confirm_Clicked(object sender, EventArgs e)
        {
            _tcs.TrySetResult(entry.Text);
            await _popupNavigation.PopAsync(true);
        }
    }
}
