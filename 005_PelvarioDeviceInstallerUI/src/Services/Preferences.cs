/*
 * Persists installer settings as Xamarin.Essentials key-value preferences: the selected account,
 * company code, workspace, the time terms were last accepted, and a per-account EULA flag.
 */
using System;
using System.Globalization;
using Pelvario.DeviceInstaller.Services.Data.Local;

namespace Pelvario.DeviceInstaller.UI.Services
{
    public class Preferences : IPreferences
    {
        internal const string SelectedAccountIdKey = "Preferences.SelectedAccountId";
        internal const string CompanyCodeKey = "Preferences.CompanyCode";
        internal const string WorkspaceKey = "Preferences.Workspace";
        /// <summary>
        /// The terms time is stored as text in this exact invariant format, so sub-second precision
        /// is lost and only strings matching it parse back.
        /// </summary>
        internal const string DateFormat = "dd/MM/yyyy HH:mm:ss";
        internal const string HasAcceptedTermsKey = "Preferences.LastAcceptedTerms";
        internal const string HasAcceptedAccountEULAKey = "Preferences.HasAcceptedAccountEULAKey.{0}";

        /// <summary>
        /// When unset, this reads back as 0, the company code as null and the workspace as "all".
        /// </summary>
        public int SelectedAccountId
        {
            get => Xamarin.Essentials.Preferences.Get(SelectedAccountIdKey, 0);
            set => Xamarin.Essentials.Preferences.Set(SelectedAccountIdKey, value);
        }

        public string CompanyCode
        {
            get => Xamarin.Essentials.Preferences.Get(CompanyCodeKey, default(string));
            set => Xamarin.Essentials.Preferences.Set(CompanyCodeKey, value);
        }

        public string Workspace
        {
            get => Xamarin.Essentials.Preferences.Get(WorkspaceKey, "all");
            set => Xamarin.Essentials.Preferences.Set(WorkspaceKey, value);
        }

        public DateTime? LastAcceptedTerms
        {
            // Missing or unparsable stored text yields null rather than throwing, and the parsed
            // value has an unspecified DateTimeKind.
            get => DateTime.TryParseExact(Xamarin.Essentials.Preferences.Get(HasAcceptedTermsKey, default(string)), DateFormat,
                 CultureInfo.InvariantCulture, DateTimeStyles.None, out var lastAcceptedTerms)
                 ? lastAcceptedTerms
                 : (DateTime?)null;
            set => Xamarin.Essentials.Preferences.Set(HasAcceptedTermsKey, value?.ToString(DateFormat, CultureInfo.InvariantCulture));
        }

        public void SetHasAcceptedAccountEULA(int account, bool value)
        {
            // Each account gets its own key, e.g. account 42 uses
            // "Preferences.HasAcceptedAccountEULAKey.42", and an unset account reads false.
            Xamarin.Essentials.Preferences.Set(string.Format(HasAcceptedAccountEULAKey, account), value);
        }

        public bool GetHasAcceptedAccountEULA(int account)
        {
            return Xamarin.Essentials.Preferences.Get(string.Format(HasAcceptedAccountEULAKey, account), false);
        }
    }
}
