using System;

namespace Pelvario.DeviceInstaller.Services.AppSettingsConfig
{
    /// <summary>
    /// Where the app finds its back end. FromEnvironment reads each value from the environment variable
    /// named at it, so a run on this machine can point them at the back end's stand-in.
    /// </summary>
    public class AppSettings
    {
        /// <summary>
        /// Base address of the devices, assets, accounts and OCR APIs (DEVICEINSTALLER_API_BASE_ADDRESS).
        /// </summary>
        public string ApiBaseAddress { get; set; } = "https://apistage.example/";

        /// <summary>
        /// The sign-in token endpoint's host as a URL, e.g. "http://host:port" (DEVICEINSTALLER_AUTH_HOST);
        /// null keeps the environment's own host (AuthConfig.Dev), else AuthConfig.Local uses it.
        /// </summary>
        public string AuthHost { get; set; }

        /// <summary>
        /// Base address of the legal documents (DEVICEINSTALLER_LEGAL_BASE_ADDRESS).
        /// </summary>
        public string LegalBaseAddress { get; set; } = "https://legalstage.example/legal/";

        public static AppSettings FromEnvironment()
        {
            var settings = new AppSettings();
            settings.ApiBaseAddress = Environment.GetEnvironmentVariable("DEVICEINSTALLER_API_BASE_ADDRESS") ?? settings.ApiBaseAddress;
            settings.AuthHost = Environment.GetEnvironmentVariable("DEVICEINSTALLER_AUTH_HOST") ?? settings.AuthHost;
            settings.LegalBaseAddress = Environment.GetEnvironmentVariable("DEVICEINSTALLER_LEGAL_BASE_ADDRESS") ?? settings.LegalBaseAddress;
            return settings;
        }
    }
}
