/*
 * Shows the legal documents as buttons. Each tap pushes a web view page titled with the tapped
 * button's text and opened at the matching link from the legal service.
 */
using System;
using Pelvario.DeviceInstaller.Services.Data.Local;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Global
{
    /// <summary>
    /// The legal documents: the licence agreement, the privacy policy and the open source
    /// attributions, each shown in a <see cref="WebViewPage"/>.
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LegalPage : ContentPage
    {
        public delegate LegalPage Factory();

        private readonly ILegalService _legalService;
        /// <summary>
        /// Creates a WebViewPage from a title and a link.
        /// </summary>
        private readonly WebViewPage.Factory _webViewPageFactory;

        public LegalPage(ILegalService legalService, WebViewPage.Factory webViewPageFactory)
        {
            _legalService = legalService;
            _webViewPageFactory = webViewPageFactory;
            InitializeComponent();
        }

        /// <summary>
        /// The title is taken from the sender's Text. This handler must therefore stay attached to
        /// a Button, or the cast throws.
        /// </summary>
        private async void Eula_Tapped(object sender, EventArgs e)
            => await Navigation.PushAsync(_webViewPageFactory(((Button)sender).Text, _legalService.EulaLink));

        private async void PrivacyPolicy_Tapped(object sender, EventArgs e)
            => await Navigation.PushAsync(_webViewPageFactory(((Button)sender).Text, _legalService.PrivacyPolicyLink));

        private async void OpenSourceAttributions_Tapped(object sender, EventArgs e)
            => await Navigation.PushAsync(_webViewPageFactory(((Button)sender).Text, _legalService.OpenSourceAttributionsLink));
    }
}
