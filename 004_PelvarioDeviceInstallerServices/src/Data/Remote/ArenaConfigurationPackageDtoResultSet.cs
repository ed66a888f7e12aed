namespace Pelvario.DeviceInstaller.Services.Data.Remote
{

    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public partial class DeviceGroupResyncRequest
    {
        [Newtonsoft.Json.JsonPropertyAttribute("devices", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<string> Devices { get; set; }

    }

    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public partial class ArenaConfigurationPackageDtoResultSet
    {
        [Newtonsoft.Json.JsonPropertyAttribute("count", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Count { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("results", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.Collections.Generic.ICollection<ArenaConfigurationPackageDto> Results { get; set; }

        [Newtonsoft.Json.JsonPropertyAttribute("continuationToken", Required = Newtonsoft.Json.Required.Default, NullValueHandling = Newtonsoft.Json.NullValueHandling.Ignore)]
        public string ContinuationToken { get; set; }

    }

}
