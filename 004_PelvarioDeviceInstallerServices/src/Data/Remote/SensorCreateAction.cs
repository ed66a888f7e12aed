namespace Pelvario.DeviceInstaller.Services.Data.Remote {
    
    using System = global::System;
    
    
    [System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public partial class SensorCreateAction {
        
        [Newtonsoft.Json.JsonPropertyAttribute("sensorSerialNumber", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SensorSerialNumber { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("sensorModel", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string SensorModel { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("joinKey", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string JoinKey { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("networkId", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? NetworkId { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("locationPrefix", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationPrefix { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("locationNumber", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? LocationNumber { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("component", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Component { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("instance", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public int? Instance { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("label", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public string Label { get; set; }
        
        [Newtonsoft.Json.JsonPropertyAttribute("packRecord", Required=Newtonsoft.Json.Required.Default, NullValueHandling=Newtonsoft.Json.NullValueHandling.Ignore)]
        public PackRecordDto PackRecord { get; set; }
    }
}
