using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFilter']"
	[Register ("androidx/camera/core/impl/CameraFilter", "", "Androidx.Camera.Core.Impl.ICameraFilterInvoker")]
	public partial interface ICameraFilter : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFilter']/method[@name='filterCameras' and count(parameter)=1 and parameter[1][@type='java.util.Set&lt;androidx.camera.core.impl.CameraInternal&gt;']]"
		[Register ("filterCameras", "(Ljava/util/Set;)Ljava/util/Set;", "GetFilterCameras_Ljava_util_Set_Handler:Androidx.Camera.Core.Impl.ICameraFilterInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		System.Collections.Generic.ICollection<Androidx.Camera.Core.Impl.ICameraInternal> FilterCameras (System.Collections.Generic.ICollection<Androidx.Camera.Core.Impl.ICameraInternal>? p0);

	}
}
