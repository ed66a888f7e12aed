/*
 * Extends the public ICameraControl binding with internal control operations bound to
 * androidx/camera/core/impl/CameraControlInternal. Flash mode is a read-write int property whose
 * getter and setter map to separate Java methods, and the sensor rectangle is read-only. The
 * methods cancel the AfAe trigger with two boolean flags, set a crop region, and submit a list of
 * CaptureConfig requests. TriggerAePrecapture and TriggerAf return an IListenableFuture, so their
 * outcome arrives later through the future rather than as a direct return value.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']"
	[Register ("androidx/camera/core/impl/CameraControlInternal", "", "Androidx.Camera.Core.Impl.ICameraControlInternalInvoker")]
	public partial interface ICameraControlInternal : Androidx.Camera.Core.ICameraControl, IJavaObject, IDisposable {
		/// <summary>
		/// One property backs two Java methods: reading calls getFlashMode with signature ()I, and
		/// assigning calls setFlashMode with (I)V. The mode is a plain int, and the binding passes
		/// any value through unchanged without checking its range.
		/// </summary>
		int FlashMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='getFlashMode' and count(parameter)=0]"
			[Register ("getFlashMode", "()I", "GetGetFlashModeHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='setFlashMode' and count(parameter)=1 and parameter[1][@type='int']]"
			[Register ("setFlashMode", "(I)V", "GetSetFlashMode_IHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] set;
		}

		/// <summary>
		/// Read-only, and backed by getSensorRect, which returns an android.graphics.Rect.
		/// SetCropRegion below takes a nullable Rect of the same type, so a rectangle derived from
		/// this one can be passed to it directly.
		/// </summary>
		Android.Graphics.Rect SensorRect {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='getSensorRect' and count(parameter)=0]"
			[Register ("getSensorRect", "()Landroid/graphics/Rect;", "GetGetSensorRectHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='cancelAfAeTrigger' and count(parameter)=2 and parameter[1][@type='boolean'] and parameter[2][@type='boolean']]"
		[Register ("cancelAfAeTrigger", "(ZZ)V", "GetCancelAfAeTrigger_ZZHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void CancelAfAeTrigger (bool p0, bool p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='setCropRegion' and count(parameter)=1 and parameter[1][@type='android.graphics.Rect']]"
		[Register ("setCropRegion", "(Landroid/graphics/Rect;)V", "GetSetCropRegion_Landroid_graphics_Rect_Handler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void SetCropRegion (Android.Graphics.Rect? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='submitCaptureRequests' and count(parameter)=1 and parameter[1][@type='java.util.List&lt;androidx.camera.core.impl.CaptureConfig&gt;']]"
		[Register ("submitCaptureRequests", "(Ljava/util/List;)V", "GetSubmitCaptureRequests_Ljava_util_List_Handler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void SubmitCaptureRequests (System.Collections.Generic.IList<Androidx.Camera.Core.Impl.CaptureConfig>? p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='triggerAePrecapture' and count(parameter)=0]"
		[Register ("triggerAePrecapture", "()Lcom/google/common/util/concurrent/ListenableFuture;", "GetTriggerAePrecaptureHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Google.Common.Util.Concurrent.IListenableFuture TriggerAePrecapture ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraControlInternal']/method[@name='triggerAf' and count(parameter)=0]"
		[Register ("triggerAf", "()Lcom/google/common/util/concurrent/ListenableFuture;", "GetTriggerAfHandler:Androidx.Camera.Core.Impl.ICameraControlInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Google.Common.Util.Concurrent.IListenableFuture TriggerAf ();

	}
}
