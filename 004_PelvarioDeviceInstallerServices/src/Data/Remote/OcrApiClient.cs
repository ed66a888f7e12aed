using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// Client of the OCR API: a signed upload URL (TokenAsync), the photo upload to it, and the OCR
    /// result record.
    /// </summary>
    public class OcrApiClient : ApiClientBase, IOcrApiClient
    {
        public OcrApiClient(string baseUrl, HttpClient httpClient) : base(baseUrl, httpClient)
        {
        }

        /// <summary>
        /// PUTs the JPEG file to the signed URL; the photo's address is that URL without its signature
        /// (the query).
        /// </summary>
        public async Task<string> UploadPhoto(string signedUrl, string filePath, CancellationToken cancellationToken = default)
        {
            using (var content = new StreamContent(File.OpenRead(filePath)))
            {
                content.Headers.ContentType = new MediaTypeHeaderValue("image/jpeg");
                await SendAsync<object>(Put, new System.Uri(signedUrl), content, cancellationToken);
            }
            return signedUrl.Split('?')[0];
        }

        public Task HealthAsync(CancellationToken cancellationToken = default) =>
            SendAsync(Get, $"ocr/health", cancellationToken);

        public Task<string> TokenAsync(CancellationToken cancellationToken = default) =>
            SendAsync<string>(Get, $"ocr/token", cancellationToken);

        public Task<OcrResultEntity> CreateOcrResultAsync(NewOcrResultDto newOcrResultDto = null, CancellationToken cancellationToken = default) =>
            SendAsync<OcrResultEntity>(Post, $"ocr/results", cancellationToken, body: newOcrResultDto);
    }
}
