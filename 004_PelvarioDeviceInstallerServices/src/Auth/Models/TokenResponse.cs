/*
 * Holds the access and refresh tokens from the token endpoint's JSON reply, mapped from its
 * snake_case field names.
 */
using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Auth.Models
{
    public class TokenResponse
    {
        [JsonProperty("access_token")]
        public string AccessToken { get; set; }
        
        [JsonProperty("refresh_token")]
        public string RefreshToken { get; set; }
    }
}
