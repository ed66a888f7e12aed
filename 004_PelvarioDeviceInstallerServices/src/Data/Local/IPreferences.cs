/*
 * Persisted settings: selected account id, company code, workspace, last terms acceptance time and
 * a per-account EULA flag. AuthService sets CompanyCode after a successful Init and treats
 * SelectedAccountId 0 as none selected.
 */
using System;
using Pelvario.DeviceInstaller.Core.Entities;

namespace Pelvario.DeviceInstaller.Services.Data.Local
{
    public interface IPreferences
    {
        int SelectedAccountId { get; set; }
        string CompanyCode { get; set; }
        DateTime? LastAcceptedTerms { get; set; }

        void SetHasAcceptedAccountEULA(int account, bool value);
        bool GetHasAcceptedAccountEULA(int account);
        string Workspace { get; set; }
    }
}
