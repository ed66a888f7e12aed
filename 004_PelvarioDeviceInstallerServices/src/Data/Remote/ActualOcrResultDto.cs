using System.Collections.Generic;
using System.Linq;

#pragma warning disable // Disable all warnings

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
    /// <summary>
    /// A wrapper around the parsed OCR result as returned from the cognitive services API, including the raw text, 
    /// as well as individual recognized text blocks. Leave null if no text was recognized.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public class ActualOcrResultDto
    {
        [Newtonsoft.Json.JsonProperty("text", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Text { get; set; }

        [Newtonsoft.Json.JsonProperty("blocks", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<RecognizedTextBlockDto> Blocks { get; set; }
    }
}
