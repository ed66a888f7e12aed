// Stands in for the Mono.Android classes 001_AndroidxCameraCoreImpl names (Android.Views.Surface,
// Android.Graphics.Rect, Android.Util.Size, Android.Content.Context). Declarations only.

namespace Android.Views
{
    /// <summary>Stands in for Android.Views.Surface.</summary>
    public class Surface : Java.Lang.Object
    {
    }
}

namespace Android.Graphics
{
    /// <summary>Stands in for Android.Graphics.Rect.</summary>
    public sealed class Rect : Java.Lang.Object
    {
    }
}

namespace Android.Util
{
    /// <summary>Stands in for Android.Util.Size.</summary>
    public sealed class Size : Java.Lang.Object
    {
    }
}

namespace Android.Content
{
    /// <summary>Stands in for Android.Content.Context.</summary>
    public abstract class Context : Java.Lang.Object
    {
    }
}
