// Stands in for Rg.Plugins.Popup's Rg.Plugins.Popup.Popup class (the plugin's platform entry point), which
// the app names through a using alias. Off a phone there is no platform to initialise.

namespace Rg.Plugins.Popup
{
    /// <summary>
    /// Stands in for the plugin's platform entry point; popups are shown through
    /// <see cref="Services.PopupNavigation.Instance"/>.
    /// </summary>
    public static class Popup
    {
    }
}
