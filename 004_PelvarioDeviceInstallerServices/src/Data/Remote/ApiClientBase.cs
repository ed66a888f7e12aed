using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// The one HTTP path of the API clients. A call gives its method, its route relative to BaseUrl (the
    /// route's values are escaped), its query values (an object whose property names are the query
    /// names; null values are left out) and its body (sent as JSON, or as is when it is HttpContent). A
    /// success answer is read as JSON; any other status raises ApiException with that status code.
    /// </summary>
    public abstract class ApiClientBase
    {
        protected static readonly HttpMethod Get = HttpMethod.Get, Post = HttpMethod.Post, Put = HttpMethod.Put,
            Patch = HttpMethod.Patch, Delete = HttpMethod.Delete;

        private readonly HttpClient _httpClient;

        /// <param name="baseUrl">The back end's base address, from the app's settings.</param>
        /// <param name="httpClient">A client over the handler AuthService.CreateHandler gives.</param>
        protected ApiClientBase(string baseUrl, HttpClient httpClient)
        {
            BaseUrl = baseUrl;
            _httpClient = httpClient;
        }

        public string BaseUrl { get; set; }

        protected Task SendAsync(HttpMethod method, FormattableString route, CancellationToken cancellationToken, object query = null, object body = null) =>
            SendAsync<object>(method, route, cancellationToken, query, body);

        protected Task<T> SendAsync<T>(HttpMethod method, FormattableString route, CancellationToken cancellationToken, object query = null, object body = null)
        {
            var path = string.Format(CultureInfo.InvariantCulture, route.Format,
                route.GetArguments().Select(value => (object)Uri.EscapeDataString(Format(value))).ToArray());
            return SendAsync<T>(method, new Uri(new Uri(BaseUrl.TrimEnd('/') + "/"), path + Query(query)), body, cancellationToken);
        }

        protected async Task<T> SendAsync<T>(HttpMethod method, Uri uri, object body, CancellationToken cancellationToken)
        {
            using (var request = new HttpRequestMessage(method, uri))
            {
                request.Content = body as HttpContent ?? (body == null ? null : new StringContent(JsonConvert.SerializeObject(body), Encoding.UTF8,
                    body is IEnumerable<Microsoft.AspNetCore.JsonPatch.Operations.Operation> ? "application/json-patch+json" : "application/json"));
                request.Headers.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                using (var response = await _httpClient.SendAsync(request, cancellationToken).ConfigureAwait(false))
                {
                    var text = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                    var status = (int)response.StatusCode;
                    if (!response.IsSuccessStatusCode)
                        throw new ApiException("The HTTP status code of the response was not expected (" + status + ").", status, text, null);
                    return string.IsNullOrEmpty(text) || typeof(T) == typeof(object) ? default : JsonConvert.DeserializeObject<T>(text);
                }
            }
        }

        private static string Query(object query)
        {
            var values = query?.GetType().GetProperties()
                .Select(p => (p.Name, Value: p.GetValue(query)))
                .Where(p => p.Value != null)
                .Select(p => Uri.EscapeDataString(p.Name) + "=" + Uri.EscapeDataString(Format(p.Value)))
                .ToList();
            return values == null || values.Count == 0 ? "" : "?" + string.Join("&", values);
        }

        private static string Format(object value) =>
            value is bool b ? (b ? "true" : "false")
            : value is IFormattable f && !(value is Enum) ? f.ToString(null, CultureInfo.InvariantCulture)
            : Convert.ToString(value, CultureInfo.InvariantCulture) ?? "";
    }
}
