/*
 * Binds androidx/camera/core/impl/ImageInfoProcessor, which exposes a capture stage together with
 * a Process method. Process receives an IImageInfo and answers with a boolean, JNI type Z.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageInfoProcessor']"
	[Register ("androidx/camera/core/impl/ImageInfoProcessor", "", "Androidx.Camera.Core.Impl.IImageInfoProcessorInvoker")]
	public partial interface IImageInfoProcessor : IJavaObject, IDisposable {
		/// <summary>
		/// Returns the ICaptureStage this processor reports, which carries a CaptureConfig and an
		/// int id.
		/// </summary>
		Androidx.Camera.Core.Impl.ICaptureStage CaptureStage {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageInfoProcessor']/method[@name='getCaptureStage' and count(parameter)=0]"
			[Register ("getCaptureStage", "()Landroidx/camera/core/impl/CaptureStage;", "GetGetCaptureStageHandler:Androidx.Camera.Core.Impl.IImageInfoProcessorInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageInfoProcessor']/method[@name='process' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.ImageInfo']]"
		[Register ("process", "(Landroidx/camera/core/ImageInfo;)Z", "GetProcess_Landroidx_camera_core_ImageInfo_Handler:Androidx.Camera.Core.Impl.IImageInfoProcessorInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		bool Process (Androidx.Camera.Core.IImageInfo p0);

	}
}
