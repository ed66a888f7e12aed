/*
 * Code-behind for a page that shows the app version and offers contact and legal links. Phone and
 * email taps look up their values in the localization service by key and hand them to
 * Communications. Close pops the modal stack, while Legal builds a LegalPage through a resolved
 * factory and pushes it.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using Pelvario.DeviceInstaller.UI.Services;
using ILocalizationService = Pelvario.DeviceInstaller.Services.ILocalizationService;

namespace Pelvario.DeviceInstaller.UI.Pages.Global
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AboutPage : ContentPage
	{
        public delegate AboutPage Factory();

        private readonly Communications _communications;
        private readonly ILocalizationService _localizationService;

        public AboutPage(
            Communications communications,
            ILocalizationService localizationService,
            AppInfo appInfo)
        {
            _localizationService = localizationService;
            _communications = communications;

            // Must run before the label assignment below, because it creates _lblVersion from the
            // XAML.
            InitializeComponent();

            var version = string.Empty;
			_lblVersion.Text = $"{version}{appInfo.VersionName} ({appInfo.BuildNumber})";
        }

		async void Close_Tapped (object sender, System.EventArgs e)
		{
			await Navigation.PopModalAsync();
		}

        void Phone_Tapped(object sender, System.EventArgs e)
        {
			var phoneNumber = _localizationService.GetString("About_Value_Phone");
            _communications.Dial(phoneNumber);
        }

        void Email_Tapped (object sender, System.EventArgs e)
        {
			var email = _localizationService.GetString("About_Value_Email");
            _communications.Email(email);
        }

        void Legal_Tapped (object sender, System.EventArgs e)
        {
            NavigateTo_Legal();
        }

		/// <summary>
		/// Resolves the factory from DependencyService; the overload below accepts one directly, so
		/// callers can supply their own.
		/// </summary>
		internal Task NavigateTo_Legal()
		{
			return NavigateTo_Legal(
				DependencyService.Resolve<LegalPage.Factory>());
		}

		internal async Task NavigateTo_Legal(LegalPage.Factory legalPageFactory)
		{
			// Invokes the factory on each call, so every tap pushes a fresh LegalPage onto the
			// navigation stack.
			await Navigation.PushAsync(legalPageFactory());
		}
	}
}
