// Stands in for Rg.Plugins.Popup's PopupNavigation (Rg.Plugins.Popup.Services): the one popup stack of the
// app. Where the plugin hands a popup to the phone's window, this stand-in keeps it on the stack, where a
// host reads the shown popups (PopupStack) and closes them (PopAsync).
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Contracts;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;

namespace Rg.Plugins.Popup.Services
{
    /// <summary>The app's popup navigation.</summary>
    public static class PopupNavigation
    {
        private static readonly Lazy<IPopupNavigation> _instance = new Lazy<IPopupNavigation>(() => new PopupNavigationImpl());

        /// <summary>The popup navigation shared by the whole app.</summary>
        public static IPopupNavigation Instance => _instance.Value;
    }

    internal sealed class PopupNavigationImpl : IPopupNavigation
    {
        private readonly List<PopupPage> _popupStack = new List<PopupPage>();

        public IReadOnlyList<PopupPage> PopupStack => _popupStack.AsReadOnly();

        public Task PushAsync(PopupPage page, bool animate = true)
        {
            if (_popupStack.Contains(page))
            {
                throw new InvalidOperationException("The page has been pushed already. Pop or remove the page before to push it again");
            }

            _popupStack.Add(page);
            // Like the plugin: the popup belongs to the current main page, so it finds the app's resources.
            page.Parent = Application.Current?.MainPage;
            page.SendAppearing();
            return Task.CompletedTask;
        }

        public Task PopAsync(bool animate = true)
        {
            if (_popupStack.Count == 0)
            {
                throw new IndexOutOfRangeException("No Page in PopupStack");
            }

            PopupPage page = _popupStack[_popupStack.Count - 1];
            _popupStack.RemoveAt(_popupStack.Count - 1);
            page.SendDisappearing();
            page.Parent = null;
            return Task.CompletedTask;
        }
    }
}
