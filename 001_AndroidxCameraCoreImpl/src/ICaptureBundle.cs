/*
 * Binds androidx/camera/core/impl/CaptureBundle, a holder whose only member returns its list of
 * capture stages.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureBundle']"
	[Register ("androidx/camera/core/impl/CaptureBundle", "", "Androidx.Camera.Core.Impl.ICaptureBundleInvoker")]
	public partial interface ICaptureBundle : IJavaObject, IDisposable {
		/// <summary>
		/// Java returns a java.util.List, exposed here as IList&lt;ICaptureStage&gt;; each element
		/// carries its own int id and CaptureConfig.
		/// </summary>
		System.Collections.Generic.IList<Androidx.Camera.Core.Impl.ICaptureStage> CaptureStages {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureBundle']/method[@name='getCaptureStages' and count(parameter)=0]"
			[Register ("getCaptureStages", "()Ljava/util/List;", "GetGetCaptureStagesHandler:Androidx.Camera.Core.Impl.ICaptureBundleInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

	}
}
