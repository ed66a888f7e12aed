using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureProcessor']"
	[Register ("androidx/camera/core/impl/CaptureProcessor", "", "Androidx.Camera.Core.Impl.ICaptureProcessorInvoker")]
	public partial interface ICaptureProcessor : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureProcessor']/method[@name='onOutputSurface' and count(parameter)=2 and parameter[1][@type='android.view.Surface'] and parameter[2][@type='int']]"
		[Register ("onOutputSurface", "(Landroid/view/Surface;I)V", "GetOnOutputSurface_Landroid_view_Surface_IHandler:Androidx.Camera.Core.Impl.ICaptureProcessorInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnOutputSurface (Android.Views.Surface? p0, int p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureProcessor']/method[@name='onResolutionUpdate' and count(parameter)=1 and parameter[1][@type='android.util.Size']]"
		[Register ("onResolutionUpdate", "(Landroid/util/Size;)V", "GetOnResolutionUpdate_Landroid_util_Size_Handler:Androidx.Camera.Core.Impl.ICaptureProcessorInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnResolutionUpdate (Android.Util.Size p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CaptureProcessor']/method[@name='process' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.impl.ImageProxyBundle']]"
		[Register ("process", "(Landroidx/camera/core/impl/ImageProxyBundle;)V", "GetProcess_Landroidx_camera_core_impl_ImageProxyBundle_Handler:Androidx.Camera.Core.Impl.ICaptureProcessorInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void Process (Androidx.Camera.Core.Impl.IImageProxyBundle p0);

	}
}
