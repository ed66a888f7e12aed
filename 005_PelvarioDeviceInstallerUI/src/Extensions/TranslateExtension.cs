using System;
using System.Globalization;
using Pelvario.DeviceInstaller.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Pelvario.DeviceInstaller.UI.Extensions
{
    /// <summary>
    /// The text of a Strings key, as in <c>{ext:Translate Key=About_Title}</c> or
    /// <c>{ext:Translate About_Title}</c>, optionally passed through <see cref="Converter"/>. A key
    /// without a text gives the key itself.
    /// </summary>
    [ContentProperty(nameof(Key))]
    public class TranslateExtension : IMarkupExtension<string>
    {
        public string Key { get; set; }

        public IValueConverter Converter { get; set; }

        /// <summary>
        /// Looks the key up through the app's <see cref="ILocalizationService"/>; the service provider
        /// is not used and may be null.
        /// </summary>
        public string ProvideValue(IServiceProvider serviceProvider)
        {
            var text = DependencyService.Resolve<ILocalizationService>()?.GetString(Key) ?? Key;
            return Converter == null ? text : (string)Converter.Convert(text, typeof(string), null, CultureInfo.CurrentUICulture);
        }

        object IMarkupExtension.ProvideValue(IServiceProvider serviceProvider) => ProvideValue(serviceProvider);
    }
}
