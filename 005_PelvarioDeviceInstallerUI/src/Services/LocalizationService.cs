/*
 * Looks up resource strings for the current UI culture and optionally fills their placeholders.
 */
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.UI.Values;
using System.Globalization;

namespace Pelvario.DeviceInstaller.UI.Services
{
    public class LocalizationService : ILocalizationService
    {
        public CultureInfo Culture
        {
            get { return CultureInfo.CurrentUICulture; }
        }

        public string GetString(string key)
        {
            return Strings.Default.ResourceManager.GetString(key, Culture);
        }

        public string FormatString(string key, params object[] args)
        {
            var str = GetString(key);

            // A missing key gives null. If the template's placeholders don't match the args, e.g.
            // "{1}" with one argument, string.Format throws and the raw template is returned
            // instead.
            try
            {
                if (str is null)
                    return null;

                return string.Format(str, args);
            }
            catch
            {
                return str;
            }
        }
    }
}
