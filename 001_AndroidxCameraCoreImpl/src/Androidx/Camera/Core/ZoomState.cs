using System;
using Android.Runtime;

namespace Androidx.Camera.Core {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core']/interface[@name='ZoomState']"
	[Register ("androidx/camera/core/ZoomState", "", "Androidx.Camera.Core.IZoomStateInvoker")]
	public partial interface IZoomState : IJavaObject, IDisposable {
		/// <summary>
		/// CameraX reports linear zoom on a 0.0 to 1.0 scale, where 0.0 stands for MinZoomRatio and
		/// 1.0 for MaxZoomRatio.
		/// </summary>
		float LinearZoom {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core']/interface[@name='ZoomState']/method[@name='getLinearZoom' and count(parameter)=0]"
			[Register ("getLinearZoom", "()F", "GetGetLinearZoomHandler:Androidx.Camera.Core.IZoomStateInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		float MaxZoomRatio {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core']/interface[@name='ZoomState']/method[@name='getMaxZoomRatio' and count(parameter)=0]"
			[Register ("getMaxZoomRatio", "()F", "GetGetMaxZoomRatioHandler:Androidx.Camera.Core.IZoomStateInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		float MinZoomRatio {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core']/interface[@name='ZoomState']/method[@name='getMinZoomRatio' and count(parameter)=0]"
			[Register ("getMinZoomRatio", "()F", "GetGetMinZoomRatioHandler:Androidx.Camera.Core.IZoomStateInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// The current ratio stays between MinZoomRatio and MaxZoomRatio. For example, with a
		/// minimum of 1.0 and a maximum of 8.0, a ratio of 2.0 is twice the magnification of 1.0.
		/// </summary>
		float ZoomRatio {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core']/interface[@name='ZoomState']/method[@name='getZoomRatio' and count(parameter)=0]"
			[Register ("getZoomRatio", "()F", "GetGetZoomRatioHandler:Androidx.Camera.Core.IZoomStateInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

	}
}
