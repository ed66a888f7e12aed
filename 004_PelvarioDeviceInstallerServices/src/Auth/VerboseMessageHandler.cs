/*
 * Logs each outgoing request's method and URL, then the status code of its response, around the
 * inner handler. If the inner handler throws, the exception passes through with only the first
 * line logged.
 */
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Auth
{
    internal class VerboseMessageHandler : DelegatingHandler
    {
        public VerboseMessageHandler(HttpMessageHandler innerHandler = null) :
            base(innerHandler ?? new HttpClientHandler())
        {
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            Log.Information("Sending HTTP request: {Method} {URL}", request.Method, request.RequestUri);
            var response = await base.SendAsync(request, cancellationToken);
            Log.Information("Received {StatusCode} response: {Method} {URL}", response.StatusCode, request.Method, request.RequestUri);
            return response;
        }
    }
}
