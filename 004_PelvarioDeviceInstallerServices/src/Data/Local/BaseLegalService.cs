/*
 * Decides whether the terms page must be shown by comparing when the EULA was last updated with
 * when the user last accepted it. GetEULALastUpdated sends a GET to the platform's EULA link,
 * reads a last-updated header, converts it from UTC to local time and caches it in
 * EULALastUpdated. Any failure returns default(DateTime) without caching, so the next call fetches
 * again. ShouldShowTerms combines that value with the acceptance time in preferences, which
 * UserAcceptedTerms sets. Subclasses supply the links.
 */
using System;
using System.Net.Http;
using System.Threading.Tasks;
using System.Linq;
using System.Globalization;
using Serilog; 

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public abstract class BaseLegalService : ILegalService
    {
        /// <summary>
        /// Kept lower-case because header names are lower-cased before comparing.
        /// </summary>
        private const string LAST_UPDATED_HEADER = "x-ms-meta-lastupdatedutc";
        /// <summary>
        /// The header value must match this pattern exactly. It is parsed with the invariant culture
        /// and read as UTC.
        /// </summary>
        private const string DATE_FORMAT = "yyyy-MM-dd HH:mm:ss";

        protected readonly ILocalizationService _localizationService;
        protected readonly IPreferences _preferences;

        protected abstract string IOSEulaLink { get; }
        protected abstract string AndroidEulaLink { get; }
        public abstract string OpenSourceAttributionsLink { get; }

        public DateTime EULALastUpdated { get; private set;  }

        public string EulaLink
        {
            get
            {
                // Every platform other than Android gets the iOS link.
                return Xamarin.Forms.Device.RuntimePlatform == Xamarin.Forms.Device.Android
                                            ? AndroidEulaLink
                                            : IOSEulaLink;
            }
        }

        public string PrivacyPolicyLink => _localizationService.GetString("Legal_PrivacyPolicy_Link");
        
        public BaseLegalService(
            ILocalizationService localizationService,
            IPreferences preferences)
        {
            _localizationService = localizationService;
            _preferences = preferences;
        }

        public async Task<bool> ShouldShowTerms()
        {
            //get last updated date
            var lastUpdatedDate = await GetEULALastUpdated();

            Log.Information($"EULA Last Updated Time: {lastUpdatedDate.ToLongDateString()} {lastUpdatedDate.ToLongTimeString()}");

            // compare date to preferences
            var acceptedTermsDate = _preferences.LastAcceptedTerms;
            // No acceptance on record shows the terms even when the fetch failed.
            if (!acceptedTermsDate.HasValue)
            {
                Log.Information("User has never accepted terms. Showing terms acceptance page");
                //should show terms
                return true;
            }

            Log.Information($"User Last Accepted Terms Time: {acceptedTermsDate.Value.ToLongDateString()} {acceptedTermsDate.Value.ToLongTimeString()}");

            // Both sides are local times, since the header value was converted with ToLocalTime.
            if (lastUpdatedDate > DateTime.Now)
            {
                Log.Information("Last Updated Time is in the future. Not showing terms acceptance page");
                return false;
            }

            // A failed fetch yields DateTime.MinValue, so no accepted time is earlier and the
            // terms are not shown; an acceptance one hour before the update time gives true.
            bool shouldShowTerms = _preferences.LastAcceptedTerms < lastUpdatedDate;
            Log.Information(shouldShowTerms ? "Showing Terms" : "Not Showing Terms");
            return shouldShowTerms;
        }

        
        public async Task<DateTime> GetEULALastUpdated()
        {
            // default marks "not loaded yet"; only a successful parse sets the property.
            if (EULALastUpdated != default)
                return EULALastUpdated;

            try
            {
                // A timeout cancels the request and lands in the catch below.
                using (var client = new HttpClient()
                {
                    Timeout = TimeSpan.FromSeconds(10)
                })
                {
                    // Returns once headers arrive without buffering the body; the status code is
                    // not checked before the header look-up.
                    var response = await client.GetAsync(EulaLink, HttpCompletionOption.ResponseHeadersRead);
                    
                    // Only response headers are searched; no match gives a default pair whose
                    // Value is null, and two names equal apart from case make SingleOrDefault
                    // throw into the catch.
                    var strResult = response.Headers.SingleOrDefault(x => x.Key.ToLowerInvariant() == LAST_UPDATED_HEADER)
                                     .Value;

                    if (strResult != null && strResult.Any())
                    {
                        var lastUpdatedHeader = strResult.FirstOrDefault();
                        // Any value not exactly in DATE_FORMAT, such as one with a 'T' separator
                        // or single-digit fields, fails here.
                        if (!String.IsNullOrEmpty(lastUpdatedHeader) &&
                                DateTime.TryParseExact(lastUpdatedHeader, 
                                                       DATE_FORMAT,
                                                       CultureInfo.InvariantCulture,
                                                       DateTimeStyles.None,
                                                       out var parsedDateTime))
                        {
                            // With DateTimeStyles.None the parsed Kind is Unspecified, which
                            // ToLocalTime treats as UTC.
                            EULALastUpdated = parsedDateTime.ToLocalTime();
                            return EULALastUpdated;
                        }
                        Log.Error($"Cannot parse header, must be in format {DATE_FORMAT}");
                        return default;
                    }
                    // Falls through to the default return below.
                    Log.Error($"Cannot fing LastUpdatedUtc header for {EulaLink}");
                }
            }
            catch(Exception e)
            {
                Log.Error(e, "Error when retrieving EULA LastUpdatedUtc time");
            }

            return default;
        }
        
        public void UserAcceptedTerms()
        {
            // Stored in local time to match the local times compared in ShouldShowTerms.
            _preferences.LastAcceptedTerms = DateTime.Now;
        }
    }
}
