/*
 * Extends the public ICameraInfo binding with internal camera details from
 * androidx/camera/core/impl/CameraInfoInternal: the camera id string, the lens facing value, and
 * registration of session capture callbacks. AddSessionCaptureCallback pairs a
 * CameraCaptureCallback with the IExecutor it runs on. RemoveSessionCaptureCallback takes only the
 * callback and not the executor it was added with.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInfoInternal']"
	[Register ("androidx/camera/core/impl/CameraInfoInternal", "", "Androidx.Camera.Core.Impl.ICameraInfoInternalInvoker")]
	public partial interface ICameraInfoInternal : Androidx.Camera.Core.ICameraInfo, IJavaObject, IDisposable {
		/// <summary>
		/// Returned as a string, the same type as the ids listed by
		/// ICameraFactory.AvailableCameraIds and accepted by GetCamera.
		/// </summary>
		string CameraId {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInfoInternal']/method[@name='getCameraId' and count(parameter)=0]"
			[Register ("getCameraId", "()Ljava/lang/String;", "GetGetCameraIdHandler:Androidx.Camera.Core.Impl.ICameraInfoInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Typed as a boxed Java.Lang.Integer rather than a primitive int (JNI Ljava/lang/Integer;
		/// instead of I). Callers must unwrap it and be ready for a null reference, which the boxed
		/// type permits.
		/// </summary>
		Java.Lang.Integer LensFacing {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInfoInternal']/method[@name='getLensFacing' and count(parameter)=0]"
			[Register ("getLensFacing", "()Ljava/lang/Integer;", "GetGetLensFacingHandler:Androidx.Camera.Core.Impl.ICameraInfoInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInfoInternal']/method[@name='addSessionCaptureCallback' and count(parameter)=2 and parameter[1][@type='java.util.concurrent.Executor'] and parameter[2][@type='androidx.camera.core.impl.CameraCaptureCallback']]"
		[Register ("addSessionCaptureCallback", "(Ljava/util/concurrent/Executor;Landroidx/camera/core/impl/CameraCaptureCallback;)V", "GetAddSessionCaptureCallback_Ljava_util_concurrent_Executor_Landroidx_camera_core_impl_CameraCaptureCallback_Handler:Androidx.Camera.Core.Impl.ICameraInfoInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void AddSessionCaptureCallback (Java.Util.Concurrent.IExecutor p0, Androidx.Camera.Core.Impl.CameraCaptureCallback p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInfoInternal']/method[@name='removeSessionCaptureCallback' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.impl.CameraCaptureCallback']]"
		[Register ("removeSessionCaptureCallback", "(Landroidx/camera/core/impl/CameraCaptureCallback;)V", "GetRemoveSessionCaptureCallback_Landroidx_camera_core_impl_CameraCaptureCallback_Handler:Androidx.Camera.Core.Impl.ICameraInfoInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void RemoveSessionCaptureCallback (Androidx.Camera.Core.Impl.CameraCaptureCallback? p0);

	}
}
