using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable']"
	[Register ("androidx/camera/core/impl/Observable", "", "Androidx.Camera.Core.Impl.IObservableInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {
	"T",
	})]
	public partial interface IObservable : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable']/method[@name='addObserver' and count(parameter)=2 and parameter[1][@type='java.util.concurrent.Executor'] and parameter[2][@type='androidx.camera.core.impl.Observable.Observer&lt;T&gt;']]"
		[Register ("addObserver", "(Ljava/util/concurrent/Executor;Landroidx/camera/core/impl/Observable$Observer;)V", "GetAddObserver_Ljava_util_concurrent_Executor_Landroidx_camera_core_impl_Observable_Observer_Handler:Androidx.Camera.Core.Impl.IObservableInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void AddObserver (Java.Util.Concurrent.IExecutor p0, Androidx.Camera.Core.Impl.IObservableObserver p1);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable']/method[@name='fetchData' and count(parameter)=0]"
		[Register ("fetchData", "()Lcom/google/common/util/concurrent/ListenableFuture;", "GetFetchDataHandler:Androidx.Camera.Core.Impl.IObservableInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Google.Common.Util.Concurrent.IListenableFuture FetchData ();

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable']/method[@name='removeObserver' and count(parameter)=1 and parameter[1][@type='androidx.camera.core.impl.Observable.Observer&lt;T&gt;']]"
		[Register ("removeObserver", "(Landroidx/camera/core/impl/Observable$Observer;)V", "GetRemoveObserver_Landroidx_camera_core_impl_Observable_Observer_Handler:Androidx.Camera.Core.Impl.IObservableInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void RemoveObserver (Androidx.Camera.Core.Impl.IObservableObserver p0);

	}

	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable.Observer']"
	[Register ("androidx/camera/core/impl/Observable$Observer", "", "Androidx.Camera.Core.Impl.IObservableObserverInvoker")]
	[global::Java.Interop.JavaTypeParameters (new string [] {
	"T",
	})]
	public partial interface IObservableObserver : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable.Observer']/method[@name='onError' and count(parameter)=1 and parameter[1][@type='java.lang.Throwable']]"
		[Register ("onError", "(Ljava/lang/Throwable;)V", "GetOnError_Ljava_lang_Throwable_Handler:Androidx.Camera.Core.Impl.IObservableObserverInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnError (Java.Lang.Throwable p0);

		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='Observable.Observer']/method[@name='onNewData' and count(parameter)=1 and parameter[1][@type='T']]"
		[Register ("onNewData", "(Ljava/lang/Object;)V", "GetOnNewData_Ljava_lang_Object_Handler:Androidx.Camera.Core.Impl.IObservableObserverInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		void OnNewData (Java.Lang.Object p0);

	}
}
