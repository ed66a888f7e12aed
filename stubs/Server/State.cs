// Stand-in for the back end's data stores: the records behind the accounts, devices, assets, sensors,
// network credentials, diagnostics, OCR results, photos and legal documents, loaded from seed.json and
// kept in memory (lost when the server stops).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace Stubs.Server
{
    public class Installer
    {
        public string CompanyCode { get; set; }
        public string CompanyName { get; set; }
        public string ActivationCode { get; set; }
        public int AccountId { get; set; }
        public DateTime ExpiresUtc { get; set; }
    }

    public class AccountRecord
    {
        public int AccountId { get; set; }
        public string AccountName { get; set; }
    }

    public class DeviceRecord
    {
        public int DeviceId { get; set; }
        public string SerialNumber { get; set; }
        public string ModelNumber { get; set; }
        public int AccountId { get; set; }
        public string FirmwareVersion { get; set; }
        public string Imei { get; set; }
        public bool InTest { get; set; }
        public List<string> Workspaces { get; set; } = new List<string>();
        public DateTime? LastReportedIn { get; set; }
        public DateTime? LastResetDate { get; set; }
        public int InstallerAppResetCount { get; set; }
        public string InstalledBattery { get; set; }
        public List<string> PreviousBatteries { get; set; } = new List<string>();
        public int TotalDiagnosticsRun { get; set; }
        public int SuccessfulDiagnosticsRun { get; set; }
        public DateTime? LastRunDiagnostic { get; set; }
        public JsonElement? LatestDiagnostic { get; set; }
        public JsonElement? PreviousDiagnostic { get; set; }
    }

    public class Install
    {
        public string DeviceSerial { get; set; }
        public string Location { get; set; }
        public string Side { get; set; }
    }

    public class AssetRecord
    {
        public int AssetId { get; set; }
        public int AccountId { get; set; }
        public string AssetName { get; set; }
        public bool Active { get; set; } = true;
        public List<Install> Installs { get; set; } = new List<Install>();
    }

    public class SensorReference
    {
        public int LocationPrefix { get; set; }
        public int LocationNumber { get; set; }
        public int Component { get; set; }
        public int Instance { get; set; }
    }

    public class SensorRecord
    {
        public string SensorSerial { get; set; }
        public string DeviceSerial { get; set; }
        public string Type { get; set; }
        public string FirmwareVersion { get; set; }
        public string Label { get; set; }
        public int? NetworkId { get; set; }
        public string JoinKey { get; set; }
        public SensorReference SensorReference { get; set; }
        public JsonElement? Value { get; set; }
    }

    public class NetworkRecord
    {
        public string DeviceSerial { get; set; }
        public int NetworkId { get; set; }
        public string JoinKey { get; set; }
    }

    public class LegalDocument
    {
        public string Name { get; set; }
        public string LastUpdatedUtc { get; set; }
        public string Title { get; set; }
        public string Text { get; set; }
    }

    /// <summary>
    /// The whole state; callers lock on it while they read or change it.
    /// </summary>
    public class Store
    {
        public string TokenSecret { get; set; }
        public int AccessTokenLifetimeSeconds { get; set; } = 3600;
        public int RefreshTokenLifetimeDays { get; set; } = 90;
        public List<Installer> Installers { get; set; } = new List<Installer>();
        public List<AccountRecord> Accounts { get; set; } = new List<AccountRecord>();
        public List<DeviceRecord> Devices { get; set; } = new List<DeviceRecord>();
        public List<AssetRecord> Assets { get; set; } = new List<AssetRecord>();
        public List<SensorRecord> Sensors { get; set; } = new List<SensorRecord>();
        public List<NetworkRecord> Networks { get; set; } = new List<NetworkRecord>();
        public List<LegalDocument> LegalDocuments { get; set; } = new List<LegalDocument>();
        public List<object> OcrResults { get; } = new List<object>();
        public Dictionary<string, byte[]> Photos { get; } = new Dictionary<string, byte[]>();

        public static Store Load(string path) =>
            JsonSerializer.Deserialize<Store>(File.ReadAllText(path), new JsonSerializerOptions(JsonSerializerDefaults.Web));

        public DeviceRecord Device(int accountId, string workspace, string serialNumber) =>
            Devices.FirstOrDefault(d => d.AccountId == accountId && Same(d.SerialNumber, serialNumber) && InWorkspace(d, workspace));

        /// <summary>
        /// "all" (the app's default) or no workspace sees every workspace of the account.
        /// </summary>
        public static bool InWorkspace(DeviceRecord device, string workspace) =>
            string.IsNullOrEmpty(workspace) || Same(workspace, "all") || device.Workspaces.Any(w => Same(w, workspace));

        public AssetRecord AssetOf(string deviceSerial) =>
            Assets.FirstOrDefault(a => a.Installs.Any(i => Same(i.DeviceSerial, deviceSerial)));

        public static bool Same(string a, string b) => string.Equals(a?.Trim(), b?.Trim(), StringComparison.OrdinalIgnoreCase);
    }
}
