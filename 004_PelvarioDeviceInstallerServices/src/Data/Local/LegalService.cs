/*
 * Builds the EULA and attribution addresses from the legal base address in AppSettings;
 * BaseLegalService does the rest.
 */
using System;
using Pelvario.DeviceInstaller.Services.AppSettingsConfig;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    /// <summary>
    /// The app's legal documents, named relative to the legal base address of its settings.
    /// </summary>
    public class LegalService : BaseLegalService
    {
        private readonly Uri _baseAddress;

        public LegalService(ILocalizationService localizationService, IPreferences preferences, AppSettings settings)
            : base(localizationService, preferences)
        {
            // The trailing slash makes relative names resolve under the last segment: a base
            // ending in /legal becomes /legal/, so eula-ios lands at /legal/eula-ios instead of
            // replacing legal.
            _baseAddress = new Uri(settings.LegalBaseAddress.TrimEnd('/') + "/");
        }

        protected override string IOSEulaLink => new Uri(_baseAddress, "eula-ios").ToString();
        protected override string AndroidEulaLink => new Uri(_baseAddress, "eula-android").ToString();
        public override string OpenSourceAttributionsLink => new Uri(_baseAddress, "attributions").ToString();
    }
}
