using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.Auth;
using Pelvario.DeviceInstaller.Services.Data.Remote;

namespace Server.Tests
{
    /// <summary>
    /// The API clients and AuthService against the server stand-in (the session handler's one retry after a 401; the app's jobs themselves are tested through the app in App.Tests).
    /// </summary>
    public class BackEndTests
    {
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
    }
}
