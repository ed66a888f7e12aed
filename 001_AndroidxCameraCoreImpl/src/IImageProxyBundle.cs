/*
 * Binds androidx/camera/core/impl/ImageProxyBundle, which lists capture ids and hands out images
 * by an int argument. GetImageProxy returns an IListenableFuture, so the image is obtained
 * asynchronously rather than returned directly.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageProxyBundle']"
	[Register ("androidx/camera/core/impl/ImageProxyBundle", "", "Androidx.Camera.Core.Impl.IImageProxyBundleInvoker")]
	public partial interface IImageProxyBundle : IJavaObject, IDisposable {
		/// <summary>
		/// Java returns java.util.List&lt;Integer&gt;, so the elements arrive boxed as
		/// Java.Lang.Integer and must be unboxed, for example with IntValue(), before they can be
		/// used as plain int values.
		/// </summary>
		System.Collections.Generic.IList<Java.Lang.Integer> CaptureIds {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageProxyBundle']/method[@name='getCaptureIds' and count(parameter)=0]"
			[Register ("getCaptureIds", "()Ljava/util/List;", "GetGetCaptureIdsHandler:Androidx.Camera.Core.Impl.IImageProxyBundleInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='ImageProxyBundle']/method[@name='getImageProxy' and count(parameter)=1 and parameter[1][@type='int']]"
		[Register ("getImageProxy", "(I)Lcom/google/common/util/concurrent/ListenableFuture;", "GetGetImageProxy_IHandler:Androidx.Camera.Core.Impl.IImageProxyBundleInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Google.Common.Util.Concurrent.IListenableFuture GetImageProxy (int p0);

	}
}
