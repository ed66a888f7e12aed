/*
 * Attaches the current account's access token as a Bearer header to each outgoing request. When
 * the server answers 401, it asks AuthService for a new token and sends the same request once
 * more. AuthService supplies both the token and the refresh, so the handler keeps no token state
 * of its own.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Security.Authentication;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    internal class AccessTokenRefreshingHandler : DelegatingHandler
    {
        private readonly AuthService _authService;

        public AccessTokenRefreshingHandler(AuthService authService, HttpMessageHandler innerHandler = null) :
            base(innerHandler ?? new HttpClientHandler())
        {
            _authService = authService;
        }
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            // When Account is null the Bearer scheme is still set, with a null token value.
            var accessToken = _authService.Account?.AccessToken;
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
            var result = await base.SendAsync(request, cancellationToken);
            // Only one retry is made: if the resent request also returns 401, that second response
            // is returned as is, with no further refresh.
            if (result.StatusCode == HttpStatusCode.Unauthorized)
            {
                if (!await RefreshToken(cancellationToken))
                {
                    Log.Warning("Unable to refresh access token");
                    return result;
                }

                accessToken = _authService.Account?.AccessToken;
                request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
                result = await base.SendAsync(request, cancellationToken);
            }
            return result;
        }

        private Task<bool> RefreshToken(CancellationToken cancellationToken) => _authService.TryRefreshAccessToken(cancellationToken);
    }
}
