using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Pelvario.DeviceInstaller.Services.Data.Remote {
#pragma warning disable 108 // Disable "CS0108 '{derivedDto}.ToJson()' hides inherited member '{dtoBase}.ToJson()'. Use the new keyword if hiding was intended." when an all-of definition has a custom discriminator
    using System = global::System;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
    public enum Status2
    {

        [System.Runtime.Serialization.EnumMember(Value = "Active")]
        Active = 0,

        [System.Runtime.Serialization.EnumMember(Value = "Inactive")]
        Inactive = 1,

        [System.Runtime.Serialization.EnumMember(Value = "All")]
        All = 2
    }
}

#pragma warning restore  108
