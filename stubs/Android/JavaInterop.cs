// Stands in for Java.Interop's JavaTypeParameters attribute that 001_AndroidxCameraCoreImpl names.
// Declarations only.
using System;

namespace Java.Interop
{
    /// <summary>Stands in for Java.Interop.JavaTypeParameters: the Java type parameters of a bound generic type or method.</summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Interface | AttributeTargets.Method, AllowMultiple = false)]
    public sealed class JavaTypeParametersAttribute : Attribute
    {
        public JavaTypeParametersAttribute(string[] typeParameters) { }
    }
}
