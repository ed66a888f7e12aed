using Pelvario.DeviceInstaller.UI.Views;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Pages.Global
{
    /// <summary>
    /// The <see cref="WebViewPage"/> is a <see cref="ContentPage"/> that display content from the specified source
    /// inside a <see cref="PDFWebView"/>
    /// </summary>
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class WebViewPage : ContentPage
    {
        private readonly string _source;

        public WebViewPage(string title, string source)
        {
            InitializeComponent();

            _source = source;

            this.Title = title;

            webView.Source = source;
            webView.Navigated += this.WebView_Navigated;
            webView.Navigating += WebView_Navigating;
        }

        /// <summary>
        /// Cancels any navigation outside source by opening it with the default browser
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private async void WebView_Navigating(object sender, WebNavigatingEventArgs e)
        {
            // Only a URL exactly equal to the source string stays in the page, so redirects or
            // links within the same document also open externally.
            if (e.Url != _source)
            {
                // Cancel must be set before the await: the event handler returns to its caller at
                // the first await, after which the setting is no longer read.
                e.Cancel = true;

                await Launcher.TryOpenAsync(e.Url);
            }
        }

        /// <summary>
        /// Hides the <see cref="loadingIndicator"/> and shows the <see cref="webView"/> when done loading
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void WebView_Navigated(object sender, WebNavigatedEventArgs e)
        {
            // The navigation result is not checked, so the spinner also hides when loading fails.
            loadingIndicator.IsVisible = false;
            webView.IsVisible = true;
        }

        public delegate WebViewPage Factory(string title, string source);
    }
}
