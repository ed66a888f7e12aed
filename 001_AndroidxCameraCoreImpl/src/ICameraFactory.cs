/*
 * Binds androidx/camera/core/impl/CameraFactory, which lists the available camera ids and returns
 * an ICameraInternal through GetCamera for a given string id. ICameraFactoryProvider.NewInstance
 * builds one of these from a Context and a CameraThreadConfig.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFactory']"
	[Register ("androidx/camera/core/impl/CameraFactory", "", "Androidx.Camera.Core.Impl.ICameraFactoryInvoker")]
	public partial interface ICameraFactory : IJavaObject, IDisposable {
		/// <summary>
		/// The Java getter returns a java.util.Set, which surfaces here as
		/// ICollection&lt;string&gt;. By the Set contract the ids hold no duplicates, but no order
		/// is promised.
		/// </summary>
		System.Collections.Generic.ICollection<string> AvailableCameraIds {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFactory']/method[@name='getAvailableCameraIds' and count(parameter)=0]"
			[Register ("getAvailableCameraIds", "()Ljava/util/Set;", "GetGetAvailableCameraIdsHandler:Androidx.Camera.Core.Impl.ICameraFactoryInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraFactory']/method[@name='getCamera' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("getCamera", "(Ljava/lang/String;)Landroidx/camera/core/impl/CameraInternal;", "GetGetCamera_Ljava_lang_String_Handler:Androidx.Camera.Core.Impl.ICameraFactoryInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Androidx.Camera.Core.Impl.ICameraInternal GetCamera (string p0);

	}
}
