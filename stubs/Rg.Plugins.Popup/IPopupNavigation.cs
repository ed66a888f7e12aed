// Stands in for Rg.Plugins.Popup's IPopupNavigation: the stack of popups shown above the current page.
using System.Collections.Generic;
using System.Threading.Tasks;
using Rg.Plugins.Popup.Pages;

namespace Rg.Plugins.Popup.Contracts
{
    /// <summary>Shows popups above the current page and closes them, last shown first.</summary>
    public interface IPopupNavigation
    {
        /// <summary>The popups shown now, the top one last.</summary>
        IReadOnlyList<PopupPage> PopupStack { get; }

        /// <summary>Shows <paramref name="page"/> above the current page and the popups already shown.</summary>
        Task PushAsync(PopupPage page, bool animate = true);

        /// <summary>Closes the top popup.</summary>
        Task PopAsync(bool animate = true);
    }
}
