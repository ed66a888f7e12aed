using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.AspNetCore.JsonPatch.Operations;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Auth.Models;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Pelvario.DeviceInstaller.Services.Data.Resources;

namespace Server.Tests
{
    /// <summary>
    /// The API clients and AuthService against the server stand-in (jobs A3, A4, A5, A7, A22).
    /// </summary>
    public class BackEndTests
    {
        [Fact]
        public async Task SignIn_StoresTokens_AndARestartRestoresTheSession()
        {
            await using var backEnd = await BackEnd.StartAsync();

            Assert.True(await backEnd.SignIn("railco", "act100"));
            Assert.Equal(1001, backEnd.Auth.Account.AccountId);
            Assert.Equal("RAILCO", backEnd.Auth.Account.CompanyCode);
            var accounts = backEnd.Repositories().Accounts;
            Assert.Equal("Rail Co East", (await accounts.AddAccount(1001).AsTask()).Name);
            Assert.Equal(new[] { 1001 }, accounts.GetAccounts().Data.Select(a => a.Id));

            var restarted = new AuthService(new AuthConfig.Local(backEnd.Address), null, backEnd.Preferences, backEnd.SecureStorage);
            Assert.True(await restarted.Init(1001));
            var account = await new AccountsApiClient(backEnd.Address, new System.Net.Http.HttpClient(restarted.CreateHandler())).RetrieveAccount(1001, default);
            Assert.Equal("Rail Co East", account.AccountName);
            Assert.Equal("RAILCO", backEnd.Preferences.CompanyCode);
        }

        [Theory]
        [InlineData("ACT999", "AADB2C90225")]
        [InlineData("OLD300", ErrorCodes.Expired)]
        public async Task SignIn_WithAWrongOrExpiredCode_IsRefusedWithItsErrorCode(string code, string errorCode)
        {
            await using var backEnd = await BackEnd.StartAsync();

            var refused = await Assert.ThrowsAsync<B2CException>(() => backEnd.SignIn("RAILCO", code));

            Assert.Equal(errorCode, refused.ErrorCode);
            Assert.False(backEnd.Auth.IsLoggedIn);
        }

        [Fact]
        public async Task A401_RefreshesTheTokenAndRetriesOnce_AndARefusedRefreshRaisesApiException401()
        {
            await using var backEnd = await BackEnd.StartAsync();
            await backEnd.SignIn("RAILCO", "ACT100");
            var account = backEnd.Auth.Account;
            var devices = new DevicesApiClient(backEnd.Address, backEnd.Http());

            // A token the server no longer accepts: the first call gets 401, the handler refreshes and resends.
            account.SetTokens(account.AccessToken + "x", account.RefreshToken);
            var device = await devices.RetrieveDevice(1001, "all", "E5AB10001");
            Assert.Equal("E5", device.ModelNumber);
            Assert.Equal(backEnd.SecureStorage.Values[AuthService.GetAccessTokenKey(1001)], account.AccessToken);

            account.SetTokens(account.AccessToken + "x", account.RefreshToken + "x");
            var unauthorized = await Assert.ThrowsAsync<ApiException>(() => devices.RetrieveDevice(1001, "all", "E5AB10001"));
            Assert.Equal(401, unauthorized.StatusCode);
        }

        [Fact]
        public async Task DeviceSearch_LoadsOnePageAtATime_AndFiltersBySerial()
        {
            await using var backEnd = await BackEnd.StartAsync();
            await backEnd.SignIn("RAILCO", "ACT100");
            var devices = new DevicesApiClient(backEnd.Address, backEnd.Http());

            var all = new PagedRemoteResource<string, DeviceSearchDto>(4, async (skip, take, ct) => await devices.RetrieveDevices(1001, null, skip, take, ct),
                remote => remote.Select(d => d.SerialNumber)).AsResource();
            Assert.Equal(4, (await all.AsTask()).Count());
            Assert.Equal(6, all.TotalItemCount);
            Assert.True(all.LoadNextPage());
            Assert.Equal(6, (await all.AsTask()).Count());
            Assert.False(all.LoadNextPage());

            var repository = backEnd.Repositories().Devices;
            var search = repository.GetDevices(1001, "e5ab1");
            Assert.Equal(new[] { "E5AB10001", "E5AB10002", "E5AB10003" }, (await search.AsTask()).Select(d => d.SerialNumber));
            Assert.Equal("ABCX 123456", repository.LoadDevices(1001).Single(d => d.SerialNumber == "E5AB10001").AssetName);
        }

        [Fact]
        public async Task AssetName_IsCreatedRenamed_AndATakenPlaceIsAConflictToReplace()
        {
            await using var backEnd = await BackEnd.StartAsync();
            await backEnd.SignIn("RAILCO", "ACT100");
            var repository = backEnd.Repositories().Devices;
            var assets = new AssetsApiClient(backEnd.Address, backEnd.Http());
            await repository.GetDevice(1001, "all", "E5AB10002", forceFetch: true).AsTask();
            await repository.GetDevice(1001, "all", "E5AB10003", forceFetch: true).AsTask();

            var device = await repository.SetAssetName(1001, "all", "E5AB10002", "TEST 100001").AsTask();
            Assert.NotEqual(0, device.AssetId);

            var renamed = await assets.PatchAssetAsync(1001, "all", device.AssetId,
                new List<Operation> { new Operation { op = "replace", path = "/assetName", value = "TEST 100002" } });
            Assert.Equal("TEST 100002", (await assets.AssetsAsync(1001, "all", "TEST 1000", null, null, null)).Items.Single().AssetName);
            Assert.Equal(device.AssetId, renamed.AssetId);

            var taken = await Assert.ThrowsAsync<ApiException>(() => repository.SetAssetName(1001, "all", "E5AB10003", "ABCX 123456").AsTask());
            Assert.Equal(409, taken.StatusCode);
            var replaced = await assets.ReplaceDeviceAsync(1001, "all", 501, "E5AB10003");
            Assert.Equal("E5AB10003", replaced.DeviceSerial);
        }

        [Fact]
        public async Task ASensorOfAnotherAccount_IsNotFound_AndCannotBeAdded()
        {
            await using var backEnd = await BackEnd.StartAsync();
            await backEnd.SignIn("RAILCO", "ACT100");
            var devices = new DevicesApiClient(backEnd.Address, backEnd.Http());

            var lookup = await Assert.ThrowsAsync<ApiException>(() => devices.GetSensorBySerialNumberAsync(1001, "all", "W415AB000009"));
            Assert.Equal(404, lookup.StatusCode);
            var add = await Assert.ThrowsAsync<ApiException>(() => devices.PostSensorAsync(1001, "all", "E5AB10002",
                new SensorCreateAction { SensorSerialNumber = "W415AB000009", SensorModel = "415" }));
            Assert.Equal(409, add.StatusCode);
        }
    }
}
