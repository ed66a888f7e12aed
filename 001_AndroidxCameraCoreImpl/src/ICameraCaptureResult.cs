/*
 * Exposes a camera capture result as a read-only .NET interface bound to the Java type
 * androidx/camera/core/impl/CameraCaptureResult. Each property has only a getter. The getter's
 * Register attribute names the Java method and its JNI signature, and its connector string points
 * at ICameraCaptureResultInvoker. The interface's own Register attribute names the same class as
 * the wrapper used when a Java object implementing this interface is handed to managed code.
 */
using System;
using Android.Runtime;

namespace Androidx.Camera.Core.Impl {
	// Metadata.xml XPath interface reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']"
	[Register ("androidx/camera/core/impl/CameraCaptureResult", "", "Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker")]
	public partial interface ICameraCaptureResult : IJavaObject, IDisposable {
		/// <summary>
		/// The JNI return type Landroidx/camera/core/impl/CameraCaptureMetaData$AeState; uses $ to
		/// mark a nested Java class, which is why the .NET type is CameraCaptureMetaData.AeState
		/// rather than a top-level type.
		/// </summary>
		CameraCaptureMetaData.AeState AeState {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getAeState' and count(parameter)=0]"
			[Register ("getAeState", "()Landroidx/camera/core/impl/CameraCaptureMetaData$AeState;", "GetGetAeStateHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// AfMode and AfState below are two separate nested types from the same metadata class,
		/// read through different Java getters, so a value of one cannot be used where the other is
		/// expected.
		/// </summary>
		CameraCaptureMetaData.AfMode AfMode {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getAfMode' and count(parameter)=0]"
			[Register ("getAfMode", "()Landroidx/camera/core/impl/CameraCaptureMetaData$AfMode;", "GetGetAfModeHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		CameraCaptureMetaData.AfState AfState {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getAfState' and count(parameter)=0]"
			[Register ("getAfState", "()Landroidx/camera/core/impl/CameraCaptureMetaData$AfState;", "GetGetAfStateHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// The value comes back as the nested CameraCaptureMetaData.AwbState type, converted from
		/// the Java object that getAwbState returns.
		/// </summary>
		CameraCaptureMetaData.AwbState AwbState {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getAwbState' and count(parameter)=0]"
			[Register ("getAwbState", "()Landroidx/camera/core/impl/CameraCaptureMetaData$AwbState;", "GetGetAwbStateHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Read through getFlashState as the nested CameraCaptureMetaData.FlashState type, not as a
		/// plain int or bool.
		/// </summary>
		CameraCaptureMetaData.FlashState FlashState {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getFlashState' and count(parameter)=0]"
			[Register ("getFlashState", "()Landroidx/camera/core/impl/CameraCaptureMetaData$FlashState;", "GetGetFlashStateHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// Tag is typed only as java.lang.Object, so any Java object can come back, and callers
		/// must cast or convert it themselves; the interface puts no constraint on its type.
		/// </summary>
		Java.Lang.Object Tag {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getTag' and count(parameter)=0]"
			[Register ("getTag", "()Ljava/lang/Object;", "GetGetTagHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

		/// <summary>
		/// JNI return type J is a Java long, mapped to a .NET long; nothing in this interface fixes
		/// its unit or its starting point.
		/// </summary>
		long Timestamp {
			// Metadata.xml XPath method reference: path="/api/package[@name='androidx.camera.core.impl']/interface[@name='CameraCaptureResult']/method[@name='getTimestamp' and count(parameter)=0]"
			[Register ("getTimestamp", "()J", "GetGetTimestampHandler:Androidx.Camera.Core.Impl.ICameraCaptureResultInvoker, Pelvario.DeviceInstaller.Bindings.AndroidX.Camera")] get;
		}

	}
}
