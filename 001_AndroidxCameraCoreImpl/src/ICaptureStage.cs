/*
 * Binds androidx/camera/core/impl/CaptureStage, which pairs an integer id with a CaptureConfig.
 * ICaptureBundle returns a list of these, and IImageInfoProcessor exposes one.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureStage']"
	[Register ("androidx/camera/core/impl/CaptureStage", "", "Androidx.Camera.Core.Impl.ICaptureStageInvoker")]
	public partial interface ICaptureStage : IJavaObject, IDisposable {
		/// <summary>
		/// Returns the bound class CaptureConfig, the same element type that
		/// ICameraControlInternal.SubmitCaptureRequests accepts in a list.
		/// </summary>
		Androidx.Camera.Core.Impl.CaptureConfig CaptureConfig {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureStage']/method[@name='getCaptureConfig' and count(parameter)=0]"
			[Register ("getCaptureConfig", "()Landroidx/camera/core/impl/CaptureConfig;", "GetGetCaptureConfigHandler:Androidx.Camera.Core.Impl.ICaptureStageInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		int Id {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureStage']/method[@name='getId' and count(parameter)=0]"
			[Register ("getId", "()I", "GetGetIdHandler:Androidx.Camera.Core.Impl.ICaptureStageInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

	}
}
