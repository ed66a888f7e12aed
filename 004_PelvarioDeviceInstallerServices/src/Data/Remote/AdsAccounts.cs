#pragma warning disable // Disable all warnings

namespace Pelvario.DeviceInstaller.Services.Data.Remote
{
	using System = global::System;

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum AdsDeviceDtoStatus
	{
		[System.Runtime.Serialization.EnumMember(Value = @"PoweredOff")]
		PoweredOff = 0,
		[System.Runtime.Serialization.EnumMember(Value = @"Operational")]
		Operational = 1,
		[System.Runtime.Serialization.EnumMember(Value = @"AdsReviewing")]
		AdsReviewing = 2,
		[System.Runtime.Serialization.EnumMember(Value = @"RunDiagnostics")]
		RunDiagnostics = 3,
		[System.Runtime.Serialization.EnumMember(Value = @"ReturnDevice")]
		ReturnDevice = 4,
	}

	[System.CodeDom.Compiler.GeneratedCode("NJsonSchema", "10.1.7.0 (Newtonsoft.Json v11.0.0.0)")]
	public enum FileType
	{
		[System.Runtime.Serialization.EnumMember(Value = @"SAPShipmentFile")]
		SAPShipmentFile = 0,
		[System.Runtime.Serialization.EnumMember(Value = @"SAPUpdateShipmentFile")]
		SAPUpdateShipmentFile = 1,
	}
}

#pragma warning restore // Restore warnings
