using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl.Annotation {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl.annotation']/interface[@name='ExecutedBy']"
	[Register ("androidx/camera/core/impl/annotation/ExecutedBy", "", "Androidx.Camera.Core.Impl.Annotation.IExecutedByInvoker")]
	public partial interface IExecutedBy : Java.Lang.Annotation.IAnnotation {
		// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl.annotation']/interface[@name='ExecutedBy']/method[@name='value' and count(parameter)=0]"
		[Register ("value", "()Ljava/lang/String;", "GetValueHandler:Androidx.Camera.Core.Impl.Annotation.IExecutedByInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")]
		string Value ();

	}
}
