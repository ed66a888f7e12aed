// Stand-in for the installer app's back end, on 127.0.0.1 only: the sign-in token endpoint (password and
// refresh-token grants, as the app's AuthService sends them), the accounts, devices, assets, sensors,
// network-credential, battery, diagnostics, reset-log and OCR routes its API clients call, the signed photo upload
// and the legal documents with their last-updated header. Every answer is computed from the in-memory
// state (seed.json) and the request; API routes need a valid bearer token (else 401) for the account in
// the route (else 403).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;

namespace Stubs.Server
{
    public static class BackEnd
    {
        private const string Workspace = "/accounts/{accountId:int}/Workspaces/{workspace}";

        /// <summary>
        /// Settings (arguments or environment): --port (default 5080; 0 picks a free one), --seed (default
        /// seed.json beside the server), --accessTokenLifetimeSeconds (overrides the seed's).
        /// </summary>
        public static WebApplication Build(string[] args)
        {
            var builder = WebApplication.CreateBuilder(args);
            builder.WebHost.UseUrls("http://127.0.0.1:" + (builder.Configuration["port"] ?? "5080"));
            var store = Store.Load(builder.Configuration["seed"] ?? Path.Combine(AppContext.BaseDirectory, "seed.json"));
            if (int.TryParse(builder.Configuration["accessTokenLifetimeSeconds"], out var lifetime))
                store.AccessTokenLifetimeSeconds = lifetime;

            var app = builder.Build();
            Map(app, store, new Tokens(store.TokenSecret));
            return app;
        }

        private static void Map(WebApplication app, Store store, Tokens tokens)
        {
            IResult Api(HttpContext ctx, int? accountId, Func<JsonElement, IResult> handle)
            {
                var header = ctx.Request.Headers.Authorization.ToString();
                var claims = header.StartsWith("Bearer ", StringComparison.Ordinal) ? tokens.Read(header.Substring(7).Trim(), "access") : null;
                if (claims == null)
                    return Results.Unauthorized();
                if (accountId.HasValue && claims.Value.GetProperty("extension_AccountId").GetInt32() != accountId.Value)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                lock (store)
                    return handle(claims.Value);
            }

            #region Sign-in

            // The {domain} and {policy} route values and any client_id form field are never read,
            // so any tenant, user flow or client gets a token here; the Azure AD B2C token
            // endpoint this path and its AADB2C error codes follow answers an unknown tenant or
            // policy, or a request without client_id, with an error instead.
            app.MapPost("/{domain}/{policy}/oauth2/v2.0/token", async (HttpContext ctx) =>
            {
                var form = await ctx.Request.ReadFormAsync();
                Installer installer;
                lock (store)
                {
                    switch (form["grant_type"].ToString())
                    {
                        case "password":
                            // username = ACTIVATIONCODE@COMPANYCODE.industries, password = base64 of the code.
                            var user = form["username"].ToString().Split('@');
                            var company = user.Length == 2 && user[1].EndsWith(".industries") ? user[1].Substring(0, user[1].Length - ".industries".Length) : null;
                            installer = store.Installers.FirstOrDefault(i => Store.Same(i.ActivationCode, user[0]) && Store.Same(i.CompanyCode, company));
                            if (installer == null || !Store.Same(FromBase64(form["password"]), installer.ActivationCode))
                                return B2CError("AADB2C90225", "The username or password provided in the request are invalid.");
                            break;
                        case "refresh_token":
                            var claims = tokens.Read(form["refresh_token"], "refresh");
                            installer = claims == null ? null : store.Installers.FirstOrDefault(i =>
                                i.AccountId == claims.Value.GetProperty("extension_AccountId").GetInt32() &&
                                i.ActivationCode == claims.Value.GetProperty("extension_InstallerActivationCode").GetString());
                            if (installer == null)
                                return B2CError("AADB2C90080", "The provided grant has expired. Please re-authenticate and try again.");
                            break;
                        default:
                            return Results.Json(new { error = "unsupported_grant_type", error_description = "AADB2C90086: The supplied grant_type is not supported." }, statusCode: 400);
                    }
                }

                if (installer.ExpiresUtc <= DateTime.UtcNow)
                    return B2CError("AADB2C", "The activation code of this account has expired.");

                var lifetime = store.AccessTokenLifetimeSeconds;
                // The answer holds no id_token, even when the scope asks for openid; Azure AD
                // B2C's password grant returns an id_token next to the access token in that case.
                return Results.Json(new Dictionary<string, object>
                {
                    ["access_token"] = tokens.Issue(installer, "access", DateTime.UtcNow.AddSeconds(lifetime)),
                    ["token_type"] = "Bearer",
                    ["expires_in"] = lifetime,
                    // Only a grant asking for offline_access gets a refresh token.
                    ["refresh_token"] = form["scope"].ToString().Split(' ').Contains("offline_access")
                        ? tokens.Issue(installer, "refresh", DateTime.UtcNow.AddDays(store.RefreshTokenLifetimeDays)) : null
                });
            });

            #endregion

            #region Accounts

            app.MapGet("/accounts/{accountId:int}", (HttpContext ctx, int accountId) => Api(ctx, accountId, _ =>
            {
                var account = store.Accounts.FirstOrDefault(a => a.AccountId == accountId);
                return account == null ? Results.NotFound() : Results.Json(account);
            }));

            #endregion

            #region Devices

            app.MapGet("/devices", (HttpContext ctx, int? skip, int? top, int? accountId, string deviceSerialNumber, string workspace) =>
                Api(ctx, accountId ?? -1, _ =>
                {
                    var found = store.Devices
                        .Where(d => d.AccountId == accountId && Store.InWorkspace(d, workspace) &&
                                    (string.IsNullOrWhiteSpace(deviceSerialNumber) || d.SerialNumber.Contains(deviceSerialNumber.Trim(), StringComparison.OrdinalIgnoreCase)))
                        .OrderBy(d => d.SerialNumber).ToList();
                    var page = found.Skip(Math.Max(skip ?? 0, 0)).Take(top > 0 ? top.Value : found.Count).Select(d => Search(store, d)).ToList();
                    return Results.Json(new { count = page.Count, total = found.Count, items = page });
                }));

            app.MapGet(Workspace + "/Devices/{serialNumber}", (HttpContext ctx, int accountId, string workspace, string serialNumber) =>
                Api(ctx, accountId, _ =>
                {
                    var device = store.Device(accountId, workspace, serialNumber);
                    return device == null ? Results.NotFound() : Results.Json(Ads(store, device));
                }));

            app.MapPatch(Workspace + "/Devices/{serialNumber}", (HttpContext ctx, int accountId, string workspace, string serialNumber, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var device = store.Device(accountId, workspace, serialNumber);
                    if (device == null)
                        return Results.NotFound();
                    if (!TryReplace(body, "firmwareVersion", out var firmware))
                        return Results.BadRequest("Only /firmwareVersion can be replaced");
                    device.FirmwareVersion = firmware;
                    return Results.Json(Ads(store, device));
                }));

            app.MapPost(Workspace + "/Devices/{serialNumber}/Reset", (HttpContext ctx, int accountId, string workspace, string serialNumber) =>
                Api(ctx, accountId, _ =>
                {
                    var device = store.Device(accountId, workspace, serialNumber);
                    if (device == null)
                        return Results.NotFound();
                    device.InstallerAppResetCount++;
                    device.LastResetDate = DateTime.UtcNow;
                    return Results.Ok();
                }));

            // A battery installed in another unit is a conflict; the unit's old battery joins its previous ones.
            app.MapPost(Workspace + "/Devices/{serialNumber}/Battery", (HttpContext ctx, int accountId, string workspace, string serialNumber, string batterySerialNumber) =>
                Api(ctx, accountId, _ =>
                {
                    var device = store.Device(accountId, workspace, serialNumber);
                    if (device == null)
                        return Results.NotFound();
                    if (string.IsNullOrWhiteSpace(batterySerialNumber))
                        return Results.BadRequest("batterySerialNumber is required");
                    if (store.Devices.Any(d => d != device && Store.Same(d.InstalledBattery, batterySerialNumber)))
                        return Results.Conflict("The battery is installed in another unit");
                    if (device.InstalledBattery != null && !Store.Same(device.InstalledBattery, batterySerialNumber))
                        device.PreviousBatteries.Add(device.InstalledBattery);
                    device.InstalledBattery = batterySerialNumber.Trim();
                    return Results.Json(Ads(store, device));
                }));

            app.MapPost(Workspace + "/Devices/{serialNumber}/Diagnostics", (HttpContext ctx, int accountId, string workspace, string serialNumber, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var device = store.Device(accountId, workspace, serialNumber);
                    if (device == null)
                        return Results.NotFound();
                    if (!body.TryGetProperty("latestDiagnostic", out var latest) || latest.ValueKind != JsonValueKind.Object)
                        return Results.BadRequest("latestDiagnostic is required");
                    device.PreviousDiagnostic = device.LatestDiagnostic;
                    device.LatestDiagnostic = latest.Clone();
                    device.TotalDiagnosticsRun++;
                    if (latest.TryGetProperty("passed", out var passed) && passed.ValueKind == JsonValueKind.True)
                        device.SuccessfulDiagnosticsRun++;
                    device.LastRunDiagnostic = DateTime.UtcNow;
                    return Results.Json(new
                    {
                        id = device.SerialNumber + "-" + device.TotalDiagnosticsRun,
                        deviceId = device.DeviceId.ToString(),
                        totalDiagnosticsRun = device.TotalDiagnosticsRun,
                        successfulDiagnosticsRun = device.SuccessfulDiagnosticsRun,
                        latestDiagnostic = device.LatestDiagnostic,
                        previousDiagnostic = device.PreviousDiagnostic
                    });
                }));

            app.MapGet(Workspace + "/Devices/{serialNumber}/NetworkCredentials", (HttpContext ctx, int accountId, string workspace, string serialNumber) =>
                Api(ctx, accountId, _ =>
                {
                    var network = store.Device(accountId, workspace, serialNumber) == null ? null
                        : store.Networks.FirstOrDefault(n => Store.Same(n.DeviceSerial, serialNumber));
                    return network == null ? Results.NotFound() : Results.Json(new { networkId = network.NetworkId, joinKey = network.JoinKey });
                }));

            // Stores the unit's credentials when they are sent, else generates new ones (network id 1-65535,
            // 16-byte join key in base64).
            app.MapPost(Workspace + "/Devices/{serialNumber}/NetworkCredentials",
                (HttpContext ctx, int accountId, string workspace, string serialNumber, int? networkId, string joinKey) =>
                Api(ctx, accountId, _ =>
                {
                    if (store.Device(accountId, workspace, serialNumber) == null)
                        return Results.NotFound();
                    store.Networks.RemoveAll(n => Store.Same(n.DeviceSerial, serialNumber));
                    var network = new NetworkRecord
                    {
                        DeviceSerial = serialNumber,
                        NetworkId = networkId ?? RandomNumberGenerator.GetInt32(1, 65536),
                        JoinKey = string.IsNullOrEmpty(joinKey) ? Convert.ToBase64String(RandomNumberGenerator.GetBytes(16)) : joinKey
                    };
                    store.Networks.Add(network);
                    return Results.Json(new { networkId = network.NetworkId, joinKey = network.JoinKey });
                }));

            #endregion

            #region Sensors

            app.MapGet(Workspace + "/Devices/{serialNumber}/Sensors", (HttpContext ctx, int accountId, string workspace, string serialNumber) =>
                Api(ctx, accountId, _ => store.Device(accountId, workspace, serialNumber) == null ? Results.NotFound()
                    : Results.Json(store.Sensors.Where(s => Store.Same(s.DeviceSerial, serialNumber)).Select(Route).ToList())));

            app.MapGet(Workspace + "/Devices/{serialNumber}/Sensors/{sensorSerial}", (HttpContext ctx, int accountId, string workspace, string serialNumber, string sensorSerial) =>
                Api(ctx, accountId, _ =>
                {
                    var sensor = store.Device(accountId, workspace, serialNumber) == null ? null
                        : store.Sensors.FirstOrDefault(s => Store.Same(s.DeviceSerial, serialNumber) && Store.Same(s.SensorSerial, sensorSerial));
                    return sensor == null ? Results.NotFound() : Results.Json(Route(sensor));
                }));

            // A sensor routed to a unit of another account is a conflict; within the account it moves here.
            app.MapPost(Workspace + "/Devices/{serialNumber}/Sensor", (HttpContext ctx, int accountId, string workspace, string serialNumber, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var serial = Str(body, "sensorSerialNumber");
                    if (store.Device(accountId, workspace, serialNumber) == null)
                        return Results.NotFound();
                    if (string.IsNullOrWhiteSpace(serial))
                        return Results.BadRequest("sensorSerialNumber is required");
                    var existing = store.Sensors.FirstOrDefault(s => Store.Same(s.SensorSerial, serial));
                    if (existing != null && store.Devices.Any(d => Store.Same(d.SerialNumber, existing.DeviceSerial) && d.AccountId != accountId))
                        return Results.Conflict("The sensor is routed to a device of another account");
                    store.Sensors.Remove(existing);
                    var sensor = new SensorRecord
                    {
                        SensorSerial = serial,
                        DeviceSerial = serialNumber,
                        Type = Str(body, "sensorModel"),
                        FirmwareVersion = existing?.FirmwareVersion,
                        Label = Str(body, "label"),
                        NetworkId = Int(body, "networkId"),
                        JoinKey = Str(body, "joinKey"),
                        SensorReference = new SensorReference
                        {
                            LocationPrefix = Int(body, "locationPrefix") ?? 0,
                            LocationNumber = Int(body, "locationNumber") ?? 0,
                            Component = Int(body, "component") ?? 0,
                            Instance = Int(body, "instance") ?? 0
                        }
                    };
                    store.Sensors.Add(sensor);
                    return Results.Json(Route(sensor));
                }));

            SensorRecord SensorOf(int accountId, string workspace, string sensorSerial) =>
                store.Sensors.FirstOrDefault(s => Store.Same(s.SensorSerial, sensorSerial) && store.Device(accountId, workspace, s.DeviceSerial) != null);

            app.MapGet(Workspace + "/Sensors/{sensorSerial}", (HttpContext ctx, int accountId, string workspace, string sensorSerial) =>
                Api(ctx, accountId, _ =>
                {
                    var sensor = SensorOf(accountId, workspace, sensorSerial);
                    return sensor == null ? Results.NotFound() : Results.Json(Route(sensor));
                }));

            app.MapPatch(Workspace + "/Sensors/{sensorSerialNumber}", (HttpContext ctx, int accountId, string workspace, string sensorSerialNumber, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var sensor = SensorOf(accountId, workspace, sensorSerialNumber);
                    if (sensor == null)
                        return Results.NotFound();
                    if (!TryReplace(body, "label", out var label))
                        return Results.BadRequest("Only /label can be replaced");
                    sensor.Label = label;
                    return Results.Ok();
                }));

            app.MapDelete(Workspace + "/Sensors/{sensorSerialNumber}", (HttpContext ctx, int accountId, string workspace, string sensorSerialNumber) =>
                Api(ctx, accountId, _ => store.Sensors.Remove(SensorOf(accountId, workspace, sensorSerialNumber)) ? Results.Ok() : Results.NotFound()));

            #endregion

            #region Assets

            // Exact name first, then by name; pages are 1-based.
            app.MapGet(Workspace + "/Assets", (HttpContext ctx, int accountId, string workspace, string query, bool? isActive, int? pageNumber, int? pageSize) =>
                Api(ctx, accountId, _ =>
                {
                    var text = query?.Trim() ?? "";
                    var found = store.Assets
                        .Where(a => a.AccountId == accountId && (isActive == null || a.Active == isActive) && a.AssetName.Contains(text, StringComparison.OrdinalIgnoreCase))
                        .OrderBy(a => !Store.Same(a.AssetName, text)).ThenBy(a => a.AssetName).ToList();
                    int page = Math.Max(pageNumber ?? 1, 1), size = pageSize > 0 ? pageSize.Value : 50;
                    return Results.Json(new
                    {
                        items = found.Skip((page - 1) * size).Take(size).Select(a => Asset(a, null)).ToList(),
                        pageNumber = page,
                        pageSize = size,
                        totalItemCount = found.Count
                    });
                }));

            // Installs the device on the asset of that name (created when new). A different device at the same
            // location and side is a conflict; the device leaves any asset it was on.
            app.MapPost(Workspace + "/Assets", (HttpContext ctx, int accountId, string workspace, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var name = Str(body, "assetName")?.Trim();
                    var serial = Str(body, "deviceSerial");
                    string location = Str(body, "location") ?? "", side = Str(body, "side") ?? "";
                    if (string.IsNullOrEmpty(name))
                        return Results.BadRequest("assetName is required");
                    if (serial != null && store.Device(accountId, workspace, serial) == null)
                        return Results.NotFound();

                    var asset = store.Assets.FirstOrDefault(a => a.AccountId == accountId && Store.Same(a.AssetName, name));
                    if (asset != null && serial != null && asset.Installs.Any(i => !Store.Same(i.DeviceSerial, serial) && Store.Same(i.Location, location) && Store.Same(i.Side, side)))
                        return Results.Conflict($"Asset {asset.AssetName} already has a device installed there");
                    if (asset == null)
                    {
                        asset = new AssetRecord
                        {
                            AssetId = store.Assets.Select(a => a.AssetId).DefaultIfEmpty(500).Max() + 1,
                            AccountId = accountId,
                            AssetName = name,
                            Active = Bool(body, "active") ?? true
                        };
                        store.Assets.Add(asset);
                    }

                    Install install = null;
                    if (serial != null)
                    {
                        Uninstall(store, serial);
                        asset.Installs.Add(install = new Install { DeviceSerial = serial, Location = location, Side = side });
                    }
                    return Results.Json(Asset(asset, install));
                }));

            app.MapPatch(Workspace + "/Assets/{id:int}", (HttpContext ctx, int accountId, string workspace, int id, JsonElement body) =>
                Api(ctx, accountId, _ =>
                {
                    var asset = store.Assets.FirstOrDefault(a => a.AccountId == accountId && a.AssetId == id);
                    if (asset == null)
                        return Results.NotFound();
                    if (!TryReplace(body, "assetName", out var name) || string.IsNullOrWhiteSpace(name))
                        return Results.BadRequest("Only /assetName can be replaced, with a name");
                    var named = store.Assets.Where(a => a != asset && a.AccountId == accountId && Store.Same(a.AssetName, name)).ToList();
                    if (named.Any(a => a.Installs.Count > 0))
                        return Results.Conflict($"Another asset is named {name.Trim()}");
                    // An asset with no device installed no longer holds its name: the renamed one takes its place.
                    store.Assets.RemoveAll(named.Contains);
                    asset.AssetName = name.Trim();
                    return Results.Json(Asset(asset, null));
                }));

            app.MapPost(Workspace + "/Assets/{id:int}/Uninstall", (HttpContext ctx, int accountId, string workspace, int id, string serialNumber) =>
                Api(ctx, accountId, _ =>
                {
                    var asset = store.Assets.FirstOrDefault(a => a.AccountId == accountId && a.AssetId == id);
                    if (asset == null)
                        return Results.NotFound();
                    asset.Installs.RemoveAll(i => serialNumber == null || Store.Same(i.DeviceSerial, serialNumber));
                    return Results.Ok();
                }));

            // The new device takes the place (location and side) of the device it replaces.
            app.MapPut(Workspace + "/Assets/{assetId:int}/ReplaceDevice",
                (HttpContext ctx, int accountId, string workspace, int assetId, string newDeviceSerial, string side, string location) =>
                Api(ctx, accountId, _ =>
                {
                    var asset = store.Assets.FirstOrDefault(a => a.AccountId == accountId && a.AssetId == assetId);
                    if (asset == null || newDeviceSerial == null || store.Device(accountId, workspace, newDeviceSerial) == null)
                        return Results.NotFound();
                    var replaced = asset.Installs.FirstOrDefault(i => (location == null || Store.Same(i.Location, location)) && (side == null || Store.Same(i.Side, side)));
                    asset.Installs.Remove(replaced);
                    Uninstall(store, newDeviceSerial);
                    var install = new Install { DeviceSerial = newDeviceSerial, Location = location ?? replaced?.Location ?? "", Side = side ?? replaced?.Side ?? "" };
                    asset.Installs.Add(install);
                    return Results.Json(Asset(asset, install));
                }));

            #endregion

            #region OCR and photos

            // The upload URL is signed for one photo name and 15 minutes.
            app.MapGet("/ocr/token", (HttpContext ctx) => Api(ctx, null, _ =>
            {
                var name = Guid.NewGuid().ToString("N") + ".jpg";
                var expires = DateTimeOffset.UtcNow.AddMinutes(15).ToUnixTimeSeconds();
                return Results.Json($"{ctx.Request.Scheme}://{ctx.Request.Host}/photos/{name}?expires={expires}&sig={tokens.Sign(name + expires)}");
            }));

            app.MapPut("/photos/{name}", async (HttpContext ctx, string name, long expires, string sig) =>
            {
                if (!Tokens.FixedTimeEquals(tokens.Sign(name + expires), sig) || DateTimeOffset.FromUnixTimeSeconds(expires) <= DateTimeOffset.UtcNow)
                    return Results.StatusCode(StatusCodes.Status403Forbidden);
                var photo = new MemoryStream();
                await ctx.Request.Body.CopyToAsync(photo);
                lock (store)
                    store.Photos[name] = photo.ToArray();
                return Results.Created("/photos/" + name, null);
            });

            app.MapGet("/photos/{name}", (string name) =>
            {
                lock (store)
                    return store.Photos.TryGetValue(name, out var photo) ? Results.Bytes(photo, "image/jpeg") : Results.NotFound();
            });

            app.MapPost("/ocr/results", (HttpContext ctx, JsonElement body) => Api(ctx, null, _ =>
            {
                string mark = Str(body, "railCarMark") ?? "", suggested = Str(body, "suggestedRailCarMark");
                bool match = Normalize(mark) == Normalize(suggested);
                var result = new
                {
                    deviceSerialNumber = Str(body, "deviceSerialNumber") ?? "",
                    railCarMark = mark,
                    suggestedRailCarMark = suggested,
                    suggestedRailCarMarkConfidence = body.TryGetProperty("suggestedRailCarMarkConfidence", out var c) && c.ValueKind == JsonValueKind.Number ? c.GetDouble() : (double?)null,
                    accountId = Int(body, "accountId"),
                    foundMatch = match,
                    isCancelled = Bool(body, "isCancelled") ?? false,
                    requiredAdjustment = !match,
                    imageUrl = Str(body, "imageUrl"),
                    ocrResult = body.TryGetProperty("ocrResult", out var ocr) ? ocr.GetRawText() : null,
                    partitionKey = Str(body, "deviceSerialNumber") ?? "",
                    rowKey = Guid.NewGuid().ToString("N"),
                    timestamp = DateTimeOffset.UtcNow
                };
                store.OcrResults.Add(result);
                return Results.Json(result);
            }));

            #endregion

            #region Legal

            app.MapMethods("/legal/{name}", new[] { "GET", "HEAD" }, (HttpContext ctx, string name) =>
            {
                LegalDocument document;
                lock (store)
                    document = store.LegalDocuments.FirstOrDefault(d => Store.Same(d.Name, name));
                if (document == null)
                    return Results.NotFound();
                ctx.Response.Headers["x-ms-meta-lastupdatedutc"] = document.LastUpdatedUtc;
                return Results.Content($"<html><head><title>{document.Title}</title></head><body><h1>{document.Title}</h1><p>{document.Text}</p><p>Last updated {document.LastUpdatedUtc} UTC</p></body></html>", "text/html");
            });

            #endregion
        }

        #region Answers

        private static IResult B2CError(string code, string message) =>
            Results.Json(new
            {
                error = "invalid_grant",
                error_description = $"{code}: {message}\nCorrelation ID: {Guid.NewGuid()}\nTimestamp: {DateTime.UtcNow:yyyy-MM-dd HH:mm:ss}Z"
            }, statusCode: 400);

        private static object Search(Store store, DeviceRecord d)
        {
            var asset = store.AssetOf(d.SerialNumber);
            var install = asset?.Installs.First(i => Store.Same(i.DeviceSerial, d.SerialNumber));
            return new
            {
                serialNumber = d.SerialNumber,
                modelNumber = d.ModelNumber,
                imei = d.Imei,
                assetId = asset?.AssetId,
                assetName = asset?.AssetName,
                isActive = true,
                accountId = d.AccountId,
                accountName = store.Accounts.FirstOrDefault(a => a.AccountId == d.AccountId)?.AccountName,
                firmware = d.FirmwareVersion,
                side = install?.Side,
                location = install?.Location,
                workspaces = d.Workspaces,
                lastReport = d.LastReportedIn,
                sensors = store.Sensors.Count(s => Store.Same(s.DeviceSerial, d.SerialNumber)),
                status = "Operational"
            };
        }

        private static object Ads(Store store, DeviceRecord d)
        {
            var asset = store.AssetOf(d.SerialNumber);
            return new
            {
                deviceId = d.DeviceId,
                adsSerialNumber = d.SerialNumber,
                modelNumber = d.ModelNumber,
                imei = d.Imei,
                asset = asset == null ? null : new { assetId = asset.AssetId, name = asset.AssetName },
                isActive = true,
                inTest = d.InTest,
                firmwareVersion = d.FirmwareVersion,
                ownerAccount = new { id = d.AccountId, name = store.Accounts.FirstOrDefault(a => a.AccountId == d.AccountId)?.AccountName },
                lastReportedIn = d.LastReportedIn,
                lastResetDate = d.LastResetDate,
                installerAppResetCount = d.InstallerAppResetCount,
                installedBattery = d.InstalledBattery == null ? null : new { serialNumber = d.InstalledBattery },
                previousBatteries = d.PreviousBatteries.Select(b => new { serialNumber = b }),
                totalDiagnosticsRun = d.TotalDiagnosticsRun,
                successfulDiagnosticsRun = d.SuccessfulDiagnosticsRun,
                lastRunDiagnostic = d.LastRunDiagnostic,
                sensorCount = store.Sensors.Count(s => Store.Same(s.DeviceSerial, d.SerialNumber)),
                workspaces = d.Workspaces,
                status = "Operational"
            };
        }

        private static object Route(SensorRecord s) => new
        {
            sensorSerial = s.SensorSerial,
            deviceSerial = s.DeviceSerial,
            type = s.Type,
            firmwareVersion = s.FirmwareVersion,
            label = s.Label,
            sensorReference = s.SensorReference,
            value = s.Value
        };

        private static object Asset(AssetRecord a, Install install)
        {
            install ??= a.Installs.FirstOrDefault();
            return new
            {
                assetId = a.AssetId,
                assetName = a.AssetName,
                accountId = a.AccountId,
                active = a.Active,
                deviceSerial = install?.DeviceSerial,
                location = install?.Location,
                side = install?.Side
            };
        }

        private static void Uninstall(Store store, string serial)
        {
            foreach (var asset in store.Assets)
                asset.Installs.RemoveAll(i => Store.Same(i.DeviceSerial, serial));
        }

        #endregion

        #region Request values

        /// <summary>
        /// The value of a JSON-patch "replace" operation on the given path (e.g. "/label").
        /// </summary>
        private static bool TryReplace(JsonElement operations, string path, out string value)
        {
            value = null;
            if (operations.ValueKind != JsonValueKind.Array)
                return false;
            foreach (var operation in operations.EnumerateArray())
            {
                if (Str(operation, "op") == "replace" && Store.Same(Str(operation, "path")?.TrimStart('/'), path))
                {
                    value = operation.TryGetProperty("value", out var v) && v.ValueKind != JsonValueKind.Null
                        ? (v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText()) : null;
                    return true;
                }
            }
            return false;
        }

        private static string Str(JsonElement e, string name) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : null;

        private static int? Int(JsonElement e, string name) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetInt32() : (int?)null;

        private static bool? Bool(JsonElement e, string name) =>
            e.ValueKind == JsonValueKind.Object && e.TryGetProperty(name, out var v) && (v.ValueKind == JsonValueKind.True || v.ValueKind == JsonValueKind.False) ? v.GetBoolean() : (bool?)null;

        private static string FromBase64(string text)
        {
            try { return Encoding.UTF8.GetString(Convert.FromBase64String(text ?? "")); }
            catch (FormatException) { return null; }
        }

        private static string Normalize(string mark) => mark == null ? null : new string(mark.Where(char.IsLetterOrDigit).ToArray()).ToUpperInvariant();

        #endregion
    }
}
