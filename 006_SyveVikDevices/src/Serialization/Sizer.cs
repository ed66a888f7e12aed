using System;
using System.Text;

namespace SyveVik.Devices.Serialization
{
    /// <summary>
    /// Estimates packed sizes. -1 means the type is not supported, so callers must check for it
    /// before using the result.
    /// </summary>
    public static class Sizer
    {
        // NOTE: Only supports primitives, strings, arrays and structs.
        /// <summary>
        /// Generate the packed size in bytes of the object
        /// </summary>
        /// <typeparam name="T">The type to serialize</typeparam>
        /// <returns></returns>
        public static int GetSize<T>()
        {
            return GetSize(typeof(T));
        }

        /// <summary>
        /// Generate the packed size in bytes of the object
        /// </summary>
        /// <param name="t">the supplied object's type</param>
        /// <returns></returns>
        public static int GetSize(Type t)
        {
            if (t.IsPrimitive)
            {
                // The widths Packer writes.
                if (t == typeof(byte))
                {
                    return sizeof(byte);
                }
                else if (t == typeof(sbyte))
                {
                    return sizeof(sbyte);
                }
                else if (t == typeof(short))
                {
                    return 2;
                }
                else if (t == typeof(ushort))
                {
                    return 2;
                }
                else if (t == typeof(int))
                {
                    return 4;
                }
                else if (t == typeof(uint))
                {
                    return 4;
                }
                else if (t == typeof(long))
                {
                    return 8;
                }
                else if (t == typeof(ulong))
                {
                    return 8;
                }
                else if (t == typeof(float))
                {
                    return 4;
                }
                else if (t == typeof(double))
                {
                    return 8;
                }
                else if (t == typeof(char))
                {
                    return 1;
                }
                else if (t == typeof(bool))
                {
                    return sizeof(bool);
                }
            }
            else
            {
                // these are always complex
                if (t.IsEnum)
                {
                    // find the base type for enum
                    return GetSize(t.GetEnumUnderlyingType());
                }
                else if (t.IsValueType)
                {
                    // assume GC marshaling behaviour is acceptable                    
                    return System.Runtime.InteropServices.Marshal.SizeOf(t);
                }
            }
            return -1;
        }

        public static int GetSize(object o)
        {
            // A null object throws here.
            var t = o.GetType();
            var ps = GetSize(t);
            if (ps != -1)
                return ps;

            if(o is string s)
            {
                // Strings are not primitive, so they always come through here. Packer writes them
                // as UTF-8, so "abc" counts 3.
                return Encoding.UTF8.GetBytes(o as string).Length;
            }
            else if(t.IsValueType)
            {
                // should have been handled above by default
                return System.Runtime.InteropServices.Marshal.SizeOf(t);
            }
            else
            {
                if(t.IsArray)
                {
                    // assume only single dimentional for now
                    var et = t.GetElementType();
                    // Only the outer length is used. For example, int[3] gives 3 * 4 = 12. Element
                    // types that report -1, such as string, make the whole result -1.
                    var len = (o as Array).Length;
                    int es = GetSize(et);
                    if (es != -1)
                        return len * es;
                }
                else if(t.IsClass)
                {
                    return -1;
                }
            }
            return -1;
        }
    }
}
