/*
 * Binds androidx/camera/core/impl/CameraInternal, an internal camera object that extends the
 * public ICamera and also implements UseCase.IStateChangeCallback, so any camera of this type can
 * serve where that callback is expected. It exposes its internal control and info objects and an
 * observable camera state. It attaches and detaches collections of UseCase, and has Open, Close
 * and Release operations. Release returns an IListenableFuture, so its completion is reported
 * asynchronously, while Open and Close return nothing. ICameraFactory.GetCamera and
 * ICameraFilter.FilterCameras both produce instances of this interface.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']"
	[Register ("androidx/camera/core/impl/CameraInternal", "", "Androidx.Camera.Core.Impl.ICameraInternalInvoker")]
	public partial interface ICameraInternal : Androidx.Camera.Core.ICamera, IJavaObject, IDisposable, Androidx.Camera.Core.Impl.UseCase.IStateChangeCallback {
		/// <summary>
		/// Returns ICameraControlInternal, which adds flash mode, the sensor rectangle, crop region
		/// and capture request submission to the public control interface.
		/// </summary>
		Androidx.Camera.Core.Impl.ICameraControlInternal CameraControlInternal {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='getCameraControlInternal' and count(parameter)=0]"
			[Register ("getCameraControlInternal", "()Landroidx/camera/core/impl/CameraControlInternal;", "GetGetCameraControlInternalHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Returns ICameraInfoInternal, giving access to the camera id, the boxed lens facing value
		/// and the session capture callback registration.
		/// </summary>
		Androidx.Camera.Core.Impl.ICameraInfoInternal CameraInfoInternal {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='getCameraInfoInternal' and count(parameter)=0]"
			[Register ("getCameraInfoInternal", "()Landroidx/camera/core/impl/CameraInfoInternal;", "GetGetCameraInfoInternalHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Typed as the raw IObservable, so the Java type parameter T is lost. Observers registered
		/// with AddObserver receive each state through OnNewData as a plain Java.Lang.Object and
		/// must convert it, and FetchData likewise yields an untyped IListenableFuture.
		/// </summary>
		Androidx.Camera.Core.Impl.IObservable CameraState {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='getCameraState' and count(parameter)=0]"
			[Register ("getCameraState", "()Landroidx/camera/core/impl/Observable;", "GetGetCameraStateHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='attachUseCases' and count(parameter)=1 and parameter[1][@type='java.util.Collection&lt;androidx.camera.core.impl.UseCase&gt;']]"
		[Register ("attachUseCases", "(Ljava/util/Collection;)V", "GetAttachUseCases_Ljava_util_Collection_Handler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void AttachUseCases (System.Collections.Generic.ICollection<Androidx.Camera.Core.Impl.UseCase> p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='close' and count(parameter)=0]"
		[Register ("close", "()V", "GetCloseHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void Close ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='detachUseCases' and count(parameter)=1 and parameter[1][@type='java.util.Collection&lt;androidx.camera.core.impl.UseCase&gt;']]"
		[Register ("detachUseCases", "(Ljava/util/Collection;)V", "GetDetachUseCases_Ljava_util_Collection_Handler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void DetachUseCases (System.Collections.Generic.ICollection<Androidx.Camera.Core.Impl.UseCase> p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='open' and count(parameter)=0]"
		[Register ("open", "()V", "GetOpenHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void Open ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraInternal']/method[@name='release' and count(parameter)=0]"
		[Register ("release", "()Lcom/google/common/util/concurrent/ListenableFuture;", "GetReleaseHandler:Androidx.Camera.Core.Impl.ICameraInternalInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Google.Common.Util.Concurrent.IListenableFuture Release ();

	}
}
