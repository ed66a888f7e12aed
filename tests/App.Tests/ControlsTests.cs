/*
 * Checks that the label popup's entry keeps at most 256 characters: it is built on the shared
 * app's main thread with a 300-character label.
 */
using Pelvario.DeviceInstaller.UI.Pages.Popups;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;

namespace App.Tests
{
    /// <summary>
    /// The rules the app's own controls keep.
    /// </summary>
    [Collection("Phone")]
    public class ControlsTests
    {
        private readonly PhoneFixture _phone;

        public ControlsTests(PhoneFixture phone) => _phone = phone;

        [Fact]
        public void SetLabelPopup_KeepsAtMost256Characters()
        {
            // FindByName looks the entry up by its name in the page.
            var text = _phone.OnMain(() => new SetLabelPopupPage(PopupNavigation.Instance, new string('a', 300)).FindByName<Entry>("entry").Text);

            Assert.Equal(new string('a', 256), text);
        }
    }
}
