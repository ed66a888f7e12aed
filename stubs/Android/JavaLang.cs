// Stands in for Mono.Android's java.lang / java.util.concurrent bindings that 001_AndroidxCameraCoreImpl
// names (Java.Lang.Object, Integer, Class, Throwable, Annotation.IAnnotation, Util.Concurrent.IExecutor).
// Declarations only.
using Android.Runtime;

namespace Java.Lang
{
    /// <summary>Stands in for Java.Lang.Object, the base of every bound Java class.</summary>
    public class Object : IJavaObject
    {
    }

    /// <summary>Stands in for Java.Lang.Integer.</summary>
    public sealed class Integer : Object
    {
    }

    /// <summary>Stands in for Java.Lang.Class.</summary>
    public sealed class Class : Object
    {
    }

    /// <summary>Stands in for Java.Lang.Throwable.</summary>
    public class Throwable : System.Exception, IJavaObject
    {
    }
}

namespace Java.Lang.Annotation
{
    /// <summary>Stands in for Java.Lang.Annotation.IAnnotation, the base of bound Java annotations.</summary>
    public interface IAnnotation : IJavaObject
    {
    }
}

namespace Java.Util.Concurrent
{
    /// <summary>Stands in for Java.Util.Concurrent.IExecutor.</summary>
    public interface IExecutor : IJavaObject
    {
    }
}
