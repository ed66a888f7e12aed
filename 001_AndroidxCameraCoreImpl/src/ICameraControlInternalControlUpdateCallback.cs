using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal.ControlUpdateCallback']"
	[Register ("androidx/camera/core/impl/CameraControlInternal$ControlUpdateCallback", "", "Androidx.Camera.Core.Impl.ICameraControlInternalControlUpdateCallbackInvoker")]
	public partial interface ICameraControlInternalControlUpdateCallback : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal.ControlUpdateCallback']/method[@name='onCameraControlCaptureRequests' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;androidx.camera.core.impl.CaptureConfig&gt;']]"
		[Register ("onCameraControlCaptureRequests", "(Ljava/util/List;)V", "GetOnCameraControlCaptureRequests_Ljava_util_List_Handler:Androidx.Camera.Core.Impl.ICameraControlInternalControlUpdateCallbackInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnCameraControlCaptureRequests (System.Collections.Generic.IList<Androidx.Camera.Core.Impl.CaptureConfig>? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal.ControlUpdateCallback']/method[@name='onCameraControlUpdateSessionConfig' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.impl.SessionConfig']]"
		[Register ("onCameraControlUpdateSessionConfig", "(Landroidx/camera/core/impl/SessionConfig;)V", "GetOnCameraControlUpdateSessionConfig_Landroidx_camera_core_impl_SessionConfig_Handler:Androidx.Camera.Core.Impl.ICameraControlInternalControlUpdateCallbackInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnCameraControlUpdateSessionConfig (Androidx.Camera.Core.Impl.SessionConfig p0);

	}
}
