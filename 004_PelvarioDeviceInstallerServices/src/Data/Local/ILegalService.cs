/*
 * Supplies links to the EULA, privacy policy and open source attributions and the EULA's
 * last-updated time, decides whether terms should be shown, and records acceptance.
 */
using System;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface ILegalService
    {
        string EulaLink { get; }
        string PrivacyPolicyLink { get; }
        string OpenSourceAttributionsLink { get; }
        DateTime EULALastUpdated { get; }

        Task<bool> ShouldShowTerms();

        Task<DateTime> GetEULALastUpdated();

        void UserAcceptedTerms();
    }
}
