using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFactory.Provider']"
	[Register ("androidx/camera/core/impl/CameraFactory$Provider", "", "Androidx.Camera.Core.Impl.ICameraFactoryProviderInvoker")]
	public partial interface ICameraFactoryProvider : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFactory.Provider']/method[@name='newInstance' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='androidx.camera.core.impl.CameraThreadConfig']]"
		[Register ("newInstance", "(Landroid/content/Context;Landroidx/camera/core/impl/CameraThreadConfig;)Landroidx/camera/core/impl/CameraFactory;", "GetNewInstance_Landroid_content_Context_Landroidx_camera_core_impl_CameraThreadConfig_Handler:Androidx.Camera.Core.Impl.ICameraFactoryProviderInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Androidx.Camera.Core.Impl.ICameraFactory NewInstance (Android.Content.Context p0, Androidx.Camera.Core.Impl.CameraThreadConfig p1);

	}
}
