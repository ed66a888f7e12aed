using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='UseCaseConfigFactory.Provider']"
	[Register ("androidx/camera/core/impl/UseCaseConfigFactory$Provider", "", "Androidx.Camera.Core.Impl.IUseCaseConfigFactoryProviderInvoker")]
	public partial interface IUseCaseConfigFactoryProvider : IJavaObject, IDisposable {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='UseCaseConfigFactory.Provider']/method[@name='newInstance' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("newInstance", "(Landroid/content/Context;)Landroidx/camera/core/impl/UseCaseConfigFactory;", "GetNewInstance_Landroid_content_Context_Handler:Androidx.Camera.Core.Impl.IUseCaseConfigFactoryProviderInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		Androidx.Camera.Core.Impl.IUseCaseConfigFactory NewInstance (Android.Content.Context p0);

	}
}
