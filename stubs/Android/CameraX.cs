// Stands in for the rest of the CameraX binding (Xamarin.AndroidX.Camera.Core) that the interface slice in
// 001_AndroidxCameraCoreImpl names: androidx.camera.core's ICamera, ICameraControl, ICameraInfo, IImageInfo,
// IImageProxy and androidx.camera.core.impl's CaptureConfig, CameraCaptureCallback, CameraCaptureMetaData,
// UseCase, CameraThreadConfig, SessionConfig. Declarations only.
using Android.Runtime;

namespace Androidx.Camera.Core
{
    /// <summary>Stands in for androidx.camera.core.Camera.</summary>
    public interface ICamera : IJavaObject
    {
    }

    /// <summary>Stands in for androidx.camera.core.CameraControl.</summary>
    public interface ICameraControl : IJavaObject
    {
    }

    /// <summary>Stands in for androidx.camera.core.CameraInfo.</summary>
    public interface ICameraInfo : IJavaObject
    {
    }

    /// <summary>Stands in for androidx.camera.core.ImageInfo.</summary>
    public interface IImageInfo : IJavaObject
    {
    }

    /// <summary>Stands in for androidx.camera.core.ImageProxy.</summary>
    public interface IImageProxy : IJavaObject
    {
    }
}

namespace Androidx.Camera.Core.Impl
{
    /// <summary>Stands in for androidx.camera.core.impl.CaptureConfig.</summary>
    public sealed class CaptureConfig : Java.Lang.Object
    {
    }

    /// <summary>Stands in for androidx.camera.core.impl.CameraCaptureCallback.</summary>
    public abstract class CameraCaptureCallback : Java.Lang.Object
    {
    }

    /// <summary>Stands in for androidx.camera.core.impl.CameraThreadConfig.</summary>
    public abstract class CameraThreadConfig : Java.Lang.Object
    {
    }

    /// <summary>Stands in for androidx.camera.core.impl.SessionConfig.</summary>
    public sealed class SessionConfig : Java.Lang.Object
    {
    }

    /// <summary>Stands in for androidx.camera.core.UseCase as the binding places it.</summary>
    public abstract class UseCase : Java.Lang.Object
    {
        /// <summary>Stands in for UseCase.StateChangeCallback.</summary>
        public interface IStateChangeCallback : IJavaObject
        {
        }
    }

    /// <summary>Stands in for androidx.camera.core.impl.CameraCaptureMetaData and its Java enums.</summary>
    public sealed class CameraCaptureMetaData : Java.Lang.Object
    {
        /// <summary>Stands in for CameraCaptureMetaData.AeState.</summary>
        public sealed class AeState : Java.Lang.Object
        {
        }

        /// <summary>Stands in for CameraCaptureMetaData.AfMode.</summary>
        public sealed class AfMode : Java.Lang.Object
        {
        }

        /// <summary>Stands in for CameraCaptureMetaData.AfState.</summary>
        public sealed class AfState : Java.Lang.Object
        {
        }

        /// <summary>Stands in for CameraCaptureMetaData.AwbState.</summary>
        public sealed class AwbState : Java.Lang.Object
        {
        }

        /// <summary>Stands in for CameraCaptureMetaData.FlashState.</summary>
        public sealed class FlashState : Java.Lang.Object
        {
        }
    }
}
