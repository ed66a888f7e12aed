using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='UseCaseConfigFactory']"
	[Register ("androidx/camera/core/impl/UseCaseConfigFactory", "", "Androidx.Camera.Core.Impl.IUseCaseConfigFactoryInvoker")]
	public partial interface IUseCaseConfigFactory : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='UseCaseConfigFactory']/method[@name='getConfig' and count(parameter)=2 and parameter[1][@type='java.lang.Class&lt;C&gt;'] and parameter[2][@type='androidx.camera.core.CameraInfo']]"
		[Register ("getConfig", "(Ljava/lang/Class;Landroidx/camera/core/CameraInfo;)Landroidx/camera/core/impl/UseCaseConfig;", "GetGetConfig_Ljava_lang_Class_Landroidx_camera_core_CameraInfo_Handler:Androidx.Camera.Core.Impl.IUseCaseConfigFactoryInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		[global::Java.Interop.JavaTypeParameters (new string [] {"C extends androidx.camera.core.impl.UseCaseConfig<?>"})]
		Java.Lang.Object? GetConfig (Java.Lang.Class? p0, Androidx.Camera.Core.ICameraInfo? p1);

	}
}
