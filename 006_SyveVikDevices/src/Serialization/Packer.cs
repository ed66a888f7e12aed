using System;
using System.IO;
using System.Linq;
using System.Text;
using System.Linq.Expressions;
using System.Reflection;

namespace SyveVik.Devices.Serialization
{
    /// <summary>
    /// This class takes a set of target properties on a supplied object and packs them into an array of bytes 
    /// </summary>
    /// <typeparam name="TSource"></typeparam>
    public class Packer<TSource>:IDisposable
    {        
        /// <summary>
        /// Only reports that Dispose was called; the other members do not check it, so calls after
        /// Dispose still reach the stream.
        /// </summary>
        private bool _isDisposed = false;
        public bool IsDisposed
        {
            get
            {
                return _isDisposed;
            }
        }
        private int _size = 0;
        public int CurrentSize
        {
            get
            {
                // The bytes written so far.
                return (int)(_stream.Position - _start);
            }
        }
        private byte[] _buffer;
        private Stream _stream;
        private long _start;
        private TSource _source;
        private bool disposeStream = true;

        /// <summary>
        /// The MemoryStream wraps a fixed array, so it cannot grow: writing more than size bytes in
        /// total throws NotSupportedException.
        /// </summary>
        public Packer(TSource source, int size = 4096)
        {
            _buffer = new byte[size];
            _stream = new MemoryStream(_buffer);
            _source = source;
            _size = 0;
        }
        /// <summary>
        /// The caller owns this stream, so Dispose leaves it open; bytes go straight into it at its
        /// current position.
        /// </summary>
        public Packer(TSource source, Stream s)
        {
            disposeStream = false;
            _source = source;
            _stream = s;
            _start = s.CanSeek ? s.Position : 0;
            _size = 0;
            
        }
        public byte[] Pack()
        {           
            if (_buffer == null)
            {
                // The caller's stream: the bytes written since construction are read back, so
                // the stream must be able to seek and read.
                var end = _stream.Position;
                var written = new byte[end - _start];
                _stream.Position = _start;
                _stream.ReadExactly(written);
                return written;
            }

            // The end of the data is the stream position, not the array length. For example, after
            // Add(int) and Add(byte) this returns 5 bytes out of the 4096-byte buffer.
            return _buffer.Take((int)_stream.Position).ToArray();
        }

        /// <summary>
        /// Branch order matters: enums, arrays and strings are tested before IsClass because arrays
        /// and strings are classes too. No type or length tags are written, so the reader must ask
        /// for the same types in the same order.
        /// </summary>
        private void WriteObject(Type t, object o)
        {
            if(t.IsPrimitive)
            {
                WritePrimitive(t, o);                
            }
            else if(t.IsEnum)
            {
                WriteEnum(t, o);
            }
            else if (t.IsArray)
            {
                WriteArray(t, o as Array);
            }
            else if (t == typeof(string))
            {
                WriteString(t, o as string);
            }
            else if (t.IsValueType)
            {
                // lastly just get the struct's size and process: its marshalled bytes, as
                // Marshal.SizeOf counts them.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(t);
                var bytes = new byte[size];
                var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                try
                {
                    System.Runtime.InteropServices.Marshal.StructureToPtr(o, ptr, false);
                    System.Runtime.InteropServices.Marshal.Copy(ptr, bytes, 0, size);
                }
                finally
                {
                    System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
                }
                _stream.Write(bytes, 0, size);
            }
            else if (t.IsClass)
            {
                // first check if I implement the below operation for managed types
                if(t.GetInterfaces().Contains( typeof(ISerializer)))
                {
                    // then execute directly
                    try
                    {
                        // A null ISerializer member writes no bytes at all.
                        ISerializer s = o as ISerializer;
                        if (s == null)
                        { }
                        else
                            s.Serialize(_stream);
                    }
                    catch(Exception ex)
                    {
                        // The exception is logged and rethrown, so a partly written object is not
                        // packed as if it were whole.
                        System.Diagnostics.Trace.WriteLine("Attempt to serialize ISerializer failed : " + ex.Message);                        
                        throw;
                    }
                }
                else if (o != null)
                {
                    // if not then just go through props and fields
                    foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        // Properties are written before fields, declared members only.
                        // Unpacker.ReadClass uses the same flags and the same order to read them
                        // back. A null member writes nothing.
                        WriteObject(prop.PropertyType, prop.GetValue(o));
                    }
                    foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                    {
                        WriteObject(field.FieldType, field.GetValue(o));
                    }
                }
            }
            

        }

        /// <summary>
        /// Numbers are written in the machine's byte order by BitConverter. Widths: 1 for byte,
        /// sbyte, bool and char; 2 for short and ushort; 4 for int, uint and float; 8 for long,
        /// ulong and double. Primitive types not listed write nothing.
        /// </summary>
        private void WritePrimitive(Type t, object o)
        {
            if (t == typeof(byte))
            {
                _stream.WriteByte((byte)o);
            }
            else if (t == typeof(sbyte))
            {
                // Keeps the two's-complement bit pattern, so -1 is written as 0xFF.
                _stream.WriteByte((byte)Convert.ToSByte(o));
            }
            else if (t == typeof(short))
            {
                _stream.Write(BitConverter.GetBytes((short)o), 0, 2);
            }
            else if (t == typeof(ushort))
            {
                _stream.Write(BitConverter.GetBytes((ushort)o), 0, 2);
            }
            else if (t == typeof(int))
            {
                _stream.Write(BitConverter.GetBytes((int)o), 0, 4);
            }
            else if (t == typeof(uint))
            {
                _stream.Write(BitConverter.GetBytes((uint)o), 0, 4);
            }
            else if (t == typeof(long))
            {
                _stream.Write(BitConverter.GetBytes((long)o), 0, 8);
            }
            else if (t == typeof(ulong))
            {
                _stream.Write(BitConverter.GetBytes((ulong)o), 0, 8);
            }
            else if (t == typeof(float))
            {
                _stream.Write(BitConverter.GetBytes((float)o), 0, 4);
            }
            else if (t == typeof(double))
            {
                _stream.Write(BitConverter.GetBytes((double)o), 0, 8);
            }
            else if (t == typeof(bool))
            {
                _stream.WriteByte(Convert.ToByte((bool)o)); ;
            }
            else if (t == typeof(char))
            {
                // A char becomes one byte; Convert.ToByte throws OverflowException for any char
                // above 255.
                _stream.WriteByte(Convert.ToByte((char)o));
            }
        }

        private void WriteEnum(Type t, object o)
        {           
            // Only the runtime type is checked here. The width below comes from the declared type
            // t.
            if (!o.GetType().IsEnum) return;
            var baseType = t.GetEnumUnderlyingType();
            if (baseType == typeof(byte))
            {
                _stream.WriteByte((byte)o);
            }
            else if (baseType == typeof(sbyte))
            {
                _stream.WriteByte((byte)(sbyte)o);
            }
            else if (baseType == typeof(short))
            {
                _stream.Write(BitConverter.GetBytes((short)o), 0, 2);
            }
            else if (baseType == typeof(ushort))
            {
                _stream.Write(BitConverter.GetBytes((ushort)o), 0, 2);
            }
            else if (baseType == typeof(int))
            {
                _stream.Write(BitConverter.GetBytes((int)o), 0, 4);
            }
            else if (baseType == typeof(uint))
            {
                _stream.Write(BitConverter.GetBytes((uint)o), 0, 4);
            }
            else if (baseType == typeof(long))
            {
                _stream.Write(BitConverter.GetBytes((long)o), 0, 8);
            }
            else if (baseType == typeof(ulong))
            {
                _stream.Write(BitConverter.GetBytes((ulong)o), 0, 8);
            }
        }

        /// <summary>
        /// Elements are written back to back with no count, so the reader must already know the
        /// length. A null array writes nothing.
        /// </summary>
        public void WriteArray(Type t, Array o)
        {
            if (t.GetArrayRank() != 1)
                throw new ArgumentException();

            var elementType = t.GetElementType();

            for (int i = 0; i < o?.Length; i++)                                
            {
                var ai = o.GetValue(i);
                WriteObject(elementType, ai);
            }
        }

        /// <summary>
        /// The bytes are UTF-8 with no length or terminator. Unpacker reads a string by its ASCII
        /// byte count taken from the target string's Length, so the two agree only when every
        /// character is ASCII ("abc" is 3 bytes either way).
        /// </summary>
        public void WriteString( Type t, string o)
        {
            if (o == null) throw new ArgumentNullException("WriteString needs a non null string");
            var bytes = Encoding.UTF8.GetBytes(o);
            _stream.Write(bytes, 0, bytes.Length);
        }


        /// <summary>
        /// This method adds a given member from the source type to the packed byte array. Type-specific overrides are preferred for primitive types
        /// </summary>
        /// <typeparam name="T">The Type to serialize</typeparam>
        /// <param name="memberToAdd">A lambda expression of the access path from the target object (TSource) and the member to be serialized</param>
        /// <returns></returns>
        public Packer<TSource> Add<T>(Expression<Func<TSource, T>> memberToAdd)
        {           
            // Only a member-access lambda is used; any other expression adds nothing and the call
            // still returns this.
            if (!(memberToAdd.Body is MemberExpression memberExp))
                return this;

            object value = null;

            // The member is read from _source itself, so it must be a direct member of TSource
            // rather than a nested path.
            if (memberExp.Member is PropertyInfo)
            {
                var propInf = (memberExp.Member as PropertyInfo);                
                value = propInf.GetValue(_source);
            }
            else if (memberExp.Member is FieldInfo)
            {
                var fieldInf = (memberExp.Member as FieldInfo);
                value = fieldInf.GetValue(_source);
            }

            // Dispatch uses the declared type T, not the runtime type of the value.
            var t = typeof(T);
            WriteObject(t, value);
            return this;
        }

        /// <summary>
        /// Add native byte
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(byte member)
        {
            _stream.WriteByte(member);
            return this;
        }

        /// <summary>
        /// Add native sbyte
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(sbyte member)
        {
            // Unchecked cast: -1 is written as 0xFF.
            _stream.WriteByte((byte)member);
            return this;
        }

        /// <summary>
        /// Add native ushort
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(ushort member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0 , 2);
            return this;
        }

        /// <summary>
        /// Add native short
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(short member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0, 2);
            return this;
        }

        /// <summary>
        /// Add native int
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(int member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0, 4);
            return this;
        }

        /// <summary>
        /// Add native uint
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(uint member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0, 4);
            return this;
        }

        /// <summary>
        /// Add native long
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(long member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0, 8);
            return this;
        }

        /// <summary>
        /// Add native ulong
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(ulong member)
        {
            var bytes = BitConverter.GetBytes(member);
            _stream.Write(bytes, 0, 8);
            return this;
        }

        /// <summary>
        /// Add native bool
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(bool member)
        {
            _stream.WriteByte(Convert.ToByte(member));
            return this;
        }

        /// <summary>
        /// Add a native char
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(char member)
        {
            // Throws OverflowException for any char above 255.
            _stream.WriteByte(Convert.ToByte(member));
            return this;
        }

        /// <summary>
        /// Add a native float
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(float member)
        {
            var bytes = BitConverter.GetBytes(member);
             _stream.Write(bytes, 0, 4);
            return this;
        }

        /// <summary>
        /// Add a native double
        /// </summary>
        /// <param name="member"></param>
        /// <returns></returns>
        public Packer<TSource> Add(double member)
        {
            var bytes = BitConverter.GetBytes(member);
           _stream.Write(bytes, 0, 8);
            return this;
        }

        /// <summary>
        /// Add an enum value of either signed or unsigned variety
        /// </summary>
        /// <param name="o"></param>
        /// <returns></returns>
        public Packer<TSource> Add(object o)
        {
            // Enum arguments bind to this overload because there is no implicit conversion from an
            // enum to the numeric overloads. A null argument throws here. A non-enum object writes
            // nothing.
            var t = o.GetType();
            if(t.IsEnum)
            {
                var baseType = t.GetEnumUnderlyingType();
                if(baseType == typeof(byte))
                {
                    // Unboxing an enum to its underlying type is allowed. Only one of these
                    // branches can match.
                    Add((byte)o);
                }
                if (baseType == typeof(sbyte))
                {
                    Add((sbyte)o);
                }
                if (baseType == typeof(short))
                {
                    Add((short)o);
                }
                if (baseType == typeof(ushort))
                {
                    Add((ushort)o);
                }
                if (baseType == typeof(int))
                {
                    Add((int)o);
                }
                if (baseType == typeof(uint))
                {
                    Add((uint)o);
                }
                if (baseType == typeof(long))
                {
                    Add((long)o);
                }
                if (baseType == typeof(ulong))
                {
                    Add((ulong)o);
                }
          
            }

            return this;
        }
        /// <summary>
        /// Add raw bytes to the stream
        /// </summary>
        /// <param name="data">The bytes to add to the pack stream</param>
        /// <returns></returns>
        public Packer<TSource> Insert(byte[] data)
        {
            // The bytes are copied as they are, with no length prefix. A null array throws.
            _stream.Write(data, 0, data.Length);
            return this;
        }

        public void Dispose()
        {
            // Only the MemoryStream built by the buffer constructor is owned here.
            if (disposeStream)
            {
                _stream?.Dispose();
            }
            _isDisposed = true;
        }
    }
}
