// Stands in for Mono.Android's Android.Runtime types (RegisterAttribute, IJavaObject) that
// 001_AndroidxCameraCoreImpl names. Declarations only: no Android runtime exists off a phone.
using System;

namespace Android.Runtime
{
    /// <summary>Stands in for Android.Runtime.RegisterAttribute: binds a managed member to its Java name.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method | AttributeTargets.Property | AttributeTargets.Constructor | AttributeTargets.Field, AllowMultiple = false)]
    public sealed class RegisterAttribute : Attribute
    {
        public RegisterAttribute(string name) { }

        public RegisterAttribute(string name, string signature, string connector) { }
    }

    /// <summary>Stands in for Android.Runtime.IJavaObject: a managed peer of a Java object.</summary>
    public interface IJavaObject
    {
    }
}
