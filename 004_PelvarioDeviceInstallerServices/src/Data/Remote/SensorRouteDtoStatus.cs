using System.Runtime.Serialization;

namespace Pelvario.DeviceInstaller.Services.Data.Remote {
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum SensorRouteDtoStatus
    {
        [System.Runtime.Serialization.EnumMember(Value = "PoweredOff")]
        PoweredOff = 0,

        [System.Runtime.Serialization.EnumMember(Value = "Operational")]
        Operational = 1,

        [System.Runtime.Serialization.EnumMember(Value = "AdsReviewing")]
        AdsReviewing = 2,

        [System.Runtime.Serialization.EnumMember(Value = "RunDiagnostics")]
        RunDiagnostics = 3,

        [System.Runtime.Serialization.EnumMember(Value = "ReturnDevice")]
        ReturnDevice = 4
    }

}

#pragma warning restore  108
