/*
 * Binds androidx/camera/core/impl/ImageReaderProxy and its nested OnImageAvailableListener. The
 * reader reports its width, height, image format, maximum image count and the Surface it exposes,
 * and hands out images as IImageProxy through AcquireLatestImage or AcquireNextImage.
 * SetOnImageAvailableListener takes the listener plus the IExecutor it runs on. The listener's
 * OnImageAvailable receives the reader itself as its argument, so a listener can call an acquire
 * method on that argument. Close is a separate Java method, distinct from the IDisposable.Dispose
 * that each binding here inherits.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']"
	[Register ("androidx/camera/core/impl/ImageReaderProxy", "", "Androidx.Camera.Core.Impl.IImageReaderProxyInvoker")]
	public partial interface IImageReaderProxy : IJavaObject, IDisposable {
		/// <summary>
		/// A plain int getter with JNI signature ()I; Width further down is bound the same way, and
		/// the code attaches no unit to either value.
		/// </summary>
		int Height {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='getHeight' and count(parameter)=0]"
			[Register ("getHeight", "()I", "GetGetHeightHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// The format comes back as a bare int, with no enumeration mapped over it, so callers
		/// compare it against whatever integer constants they use.
		/// </summary>
		int ImageFormat {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='getImageFormat' and count(parameter)=0]"
			[Register ("getImageFormat", "()I", "GetGetImageFormatHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// An int count read from getMaxImages; this interface does not itself limit how many
		/// images callers acquire.
		/// </summary>
		int MaxImages {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='getMaxImages' and count(parameter)=0]"
			[Register ("getMaxImages", "()I", "GetGetMaxImagesHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Backed by getSurface with return type Landroid/view/Surface;, mapped to
		/// Android.Views.Surface. Unlike the Surface parameter of CaptureProcessor.OnOutputSurface,
		/// this getter is not marked nullable.
		/// </summary>
		Android.Views.Surface Surface {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='getSurface' and count(parameter)=0]"
			[Register ("getSurface", "()Landroid/view/Surface;", "GetGetSurfaceHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		int Width {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='getWidth' and count(parameter)=0]"
			[Register ("getWidth", "()I", "GetGetWidthHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='acquireLatestImage' and count(parameter)=0]"
		[Register ("acquireLatestImage", "()Landroidx/camera/core/ImageProxy;", "GetAcquireLatestImageHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Androidx.Camera.Core.IImageProxy AcquireLatestImage ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='acquireNextImage' and count(parameter)=0]"
		[Register ("acquireNextImage", "()Landroidx/camera/core/ImageProxy;", "GetAcquireNextImageHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Androidx.Camera.Core.IImageProxy AcquireNextImage ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='close' and count(parameter)=0]"
		[Register ("close", "()V", "GetCloseHandler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void Close ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy']/method[@name='setOnImageAvailableListener' and count(parameter)=2 and parameter[1][@type='androidx.camera.core.impl.ImageReaderProxy.OnImageAvailableListener'] and parameter[2][@type='java.util.concurrent.Executor']]"
		[Register ("setOnImageAvailableListener", "(Landroidx/camera/core/impl/ImageReaderProxy$OnImageAvailableListener;Ljava/util/concurrent/Executor;)V", "GetSetOnImageAvailableListener_Landroidx_camera_core_impl_ImageReaderProxy_OnImageAvailableListener_Ljava_util_concurrent_Executor_Handler:Androidx.Camera.Core.Impl.IImageReaderProxyInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void SetOnImageAvailableListener (Androidx.Camera.Core.Impl.IImageReaderProxyOnImageAvailableListener p0, Java.Util.Concurrent.IExecutor p1);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy.OnImageAvailableListener']"
	[Register ("androidx/camera/core/impl/ImageReaderProxy$OnImageAvailableListener", "", "Androidx.Camera.Core.Impl.IImageReaderProxyOnImageAvailableListenerInvoker")]
	public partial interface IImageReaderProxyOnImageAvailableListener : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageReaderProxy.OnImageAvailableListener']/method[@name='onImageAvailable' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.impl.ImageReaderProxy']]"
		[Register ("onImageAvailable", "(Landroidx/camera/core/impl/ImageReaderProxy;)V", "GetOnImageAvailable_Landroidx_camera_core_impl_ImageReaderProxy_Handler:Androidx.Camera.Core.Impl.IImageReaderProxyOnImageAvailableListenerInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnImageAvailable (Androidx.Camera.Core.Impl.IImageReaderProxy p0);

	}
}
