using Newtonsoft.Json;

namespace Pelvario.DeviceInstaller.Services.Data.Remote {
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("NSwag", "13.2.5.0 (NJsonSchema v10.1.7.0 (Newtonsoft.Json v11.0.0.0))")]
    public interface IOcrApiClient
    {
        /// <returns>Ok</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> UploadPhoto(string signedUrl, string filePath, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>OK</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task HealthAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Ok</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<string> TokenAsync(System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));

        /// <returns>Ok</returns>
        /// <exception cref="SwaggerException">A server side error occurred.</exception>
        System.Threading.Tasks.Task<OcrResultEntity> CreateOcrResultAsync(NewOcrResultDto newOcrResultDto = null, System.Threading.CancellationToken cancellationToken = default(System.Threading.CancellationToken));
    }

}

#pragma warning restore  108
