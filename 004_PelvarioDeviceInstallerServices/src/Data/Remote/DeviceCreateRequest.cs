namespace Pelvario.DeviceInstaller.Services.Data.Remote {
    
    using System = global::System;
    
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public partial class DeviceCreateRequest {
        
        [Newtonsoft.Json.JsonPropertyAttribute("serialNumber", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SerialNumber { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("legacyDeviceId", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LegacyDeviceId { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("model", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Model { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("imei", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Imei { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("isActive", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? IsActive { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("createdDate", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public System.DateTimeOffset? CreatedDate { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("inTest", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public bool? InTest { get; set; }
    }
}
