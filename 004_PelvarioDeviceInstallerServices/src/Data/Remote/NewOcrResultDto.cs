using System.Linq;

#pragma warning disable // Disable all warnings

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// Information about an OCR to be executed. Defines both the image to be processed and the callback to store the result in.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public class NewOcrResultDto
    {
        [Newtonsoft.Json.JsonProperty("deviceSerialNumber", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string DeviceSerialNumber { get; set; }

        [Newtonsoft.Json.JsonProperty("accountId", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? AccountId { get; set; }

        [Newtonsoft.Json.JsonProperty("railCarMark", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string RailCarMark { get; set; }

        [Newtonsoft.Json.JsonProperty("suggestedRailCarMark", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SuggestedRailCarMark { get; set; }

        [Newtonsoft.Json.JsonProperty("suggestedRailCarMarkConfidence", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public double? SuggestedRailCarMarkConfidence { get; set; }

        [Newtonsoft.Json.JsonProperty("imageUrl", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ImageUrl { get; set; }

        [Newtonsoft.Json.JsonProperty("isCancelled", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsCancelled { get; set; }

        /// <summary>
        /// A wrapper around the parsed OCR result as returned from the cognitive services API, including the raw text, 
        /// as well as individual recognized text blocks. Leave null if no text was recognized.
        /// </summary>
        [Newtonsoft.Json.JsonProperty("ocrResult", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public ActualOcrResultDto OcrResult { get; set; }
    }
}
