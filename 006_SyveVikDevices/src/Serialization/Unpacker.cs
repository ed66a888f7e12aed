/*
 * Reads a binary stream back into the members of a target object, in the order the caller chains
 * Take and Skip calls. Each call reads the next bytes from the current stream position. Primitives
 * and enums are read at fixed widths with BitConverter. Structs come from their marshalled bytes,
 * and classes are read member by member or through ISerializer. Strings and arrays carry no length
 * in the stream: a count, a factory or the member's current value supplies it. The call order must
 * match the order the bytes were written, because nothing in the stream marks where one member
 * ends.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Linq.Expressions;
using System.IO;
using System.Reflection;

namespace SyveVik.Devices.Serialization
{
    /// <summary>
    /// This class takes a target object and a serialised data array to deserialise and apply to the given object, as outlined by
    /// a metadata class. 
    /// </summary>
    /// <typeparam name="TTarget">TTarget can be an object of class or struct type or an interface</typeparam>
    public class Unpacker<TTarget> : IDisposable
    {
        

        public bool IsDisposed { get; private set; } = false;

        /// <summary>
        /// This is the shared stream's position, so reads made through a forked Unpacker move it
        /// too.
        /// </summary>
        public long StreamIndex
        {
            get
            {
                return _stream.Position;
            }
        }

        /// <summary>
        /// Stream.Length throws NotSupportedException on a stream that cannot seek, so this needs a
        /// seekable stream.
        /// </summary>
        public long StreamLength
        {
            get
            {
                return _stream.Length;
            }
        }

        /// <summary>
        /// Only the byte[] constructor sets this; it backs the MemoryStream that this class
        /// creates.
        /// </summary>
        private byte[] _buffer;
        private Stream _stream;
        private TTarget _target;
        /// <summary>
        /// This is false when the caller supplied the stream, so Dispose leaves that stream open.
        /// Only the MemoryStream built over a byte[] is disposed here.
        /// </summary>
        private bool disposeStream = true;

        /// <summary>
        /// Reading starts at the stream's current position, so a caller can hand over a stream
        /// partway through a message.
        /// </summary>
        public Unpacker(TTarget target, Stream source)
        {        
            disposeStream = false;
            _target = target;
            _stream = source;
        }

        public Unpacker(TTarget target, byte[] source)
        {
            _target = target;
            _buffer = source;
            _stream = new MemoryStream(_buffer);
        }

        /// <summary>
        /// The next TResult is read with no context, so a string or array TResult reads zero bytes
        /// and comes back empty. The callback then decides where the value goes.
        /// </summary>
        public Unpacker<TTarget> Take<TResult>(Action<TTarget, TResult> apply)
        {
            object o = null;
            o = ReadObject<TResult>();
            apply(_target, (TResult)o);
            return this;
        }
        /// <summary>
        /// The fork shares this stream and does not own it. Its reads advance this Unpacker's
        /// position too, and disposing it leaves the stream open. For example, after a 4-byte
        /// header is read here, a fork for a nested object starts at byte 4.
        /// </summary>
        public Unpacker<TNew> Fork<TNew>(TNew newObj)
        {
            var newUL = new Unpacker<TNew>(newObj, _stream);
            return newUL;
        }
        public Unpacker<TNew> Fork<TNew>(Expression<Func<TTarget, TNew>> forkOnMember)
        {
            // The member's current value becomes the fork's target, so it must already hold an
            // instance. For a class member, the fork fills that same object in place.
            var newUL = new Unpacker<TNew>(forkOnMember.Compile()(_target), _stream);
            return newUL;
        }

        public void Dispose()
        {
            if (disposeStream)
            {
                _stream?.Dispose();
            }
            IsDisposed = true;
        }

        /// <summary>
        /// A network or pipe stream may return fewer bytes than asked for, so this reads until count
        /// bytes are in or the stream ends.
        /// </summary>
        private int ReadFully(byte[] buffer, int offset, int count) =>
            _stream.ReadAtLeast(buffer.AsSpan(offset, count), count, throwOnEndOfStream: false);

        /// <summary>
        /// Reads the member's bytes as Take&lt;T&gt; would, sized by its current value for strings and
        /// arrays, and leaves the member unchanged.
        /// </summary>
        public Unpacker<TTarget> Skip<T>(Expression<Func<TTarget, T>> memberToSkip)
        {
            // A lambda that is not a plain member access, such as a method call, reads nothing.
            if (!(memberToSkip.Body is MemberExpression memberExp))
                return this;

            ReadMemberValue(memberToSkip);

            return this;
        }

        public Unpacker<TTarget> Skip<T>() where T: struct
        {
            int i = 0;
            // The packed size: Packer's width for a primitive, the marshalled size for a struct.
            int size = Sizer.GetSize<T>();
            // If Sizer returns -1 for a type it cannot size, the loop reads nothing. A ReadByte
            // past the end returns -1, and that result is ignored.
            while (i++ < size)
            {
                _stream.ReadByte();
            }
            return this;
        }
            
        public Unpacker<TTarget> Skip(int count)
        {        
                // A zero or negative count reads nothing. Each byte is read singly and discarded.
                while(count-- > 0)
                {
                    _stream.ReadByte();
                }
            return this;
        }

        /// <summary>
        /// Initialises a member from a value read from the stream: the factory is handed a reader
        /// that takes the next TFactoryParam from the stream (a length, say) and returns the
        /// member's new value, e.g. <c>read =&gt; new byte[read(target)]</c>. A string or array made
        /// this way then sizes the Take&lt;T&gt; that fills it.
        /// </summary>
        public Unpacker<TTarget> Take<T, TFactoryParam>(Expression<Func<TTarget, T>> applyToMember, Expression<Func<Func<TTarget, TFactoryParam>, T>> memberInitializerFactory)
        {
            // A body that is not a member access returns without reading anything or calling the
            // factory.
            if (!(applyToMember.Body is MemberExpression memberExp))
                return this;

            var compiledFactory = memberInitializerFactory.Compile();
            // The reader lambda ignores its argument and reads the next TFactoryParam, with no
            // context, each time the factory calls it. A factory that calls it twice reads two
            // values, and one that never calls it reads nothing. Example: with TFactoryParam int
            // and read => new byte[read(target)], 4 bytes decoding to 3 give the member a new
            // 3-byte array.
            object newMemberValue = compiledFactory(target => ReadObject<TFactoryParam>());

            if(memberExp.Member is PropertyInfo)
            {
                var origProp = (memberExp.Member as PropertyInfo);
                // A read-only property keeps its old value, even though the factory's reads have
                // already moved the stream.
                if(origProp.CanWrite)
                    origProp.SetValue(_target, newMemberValue);
            }
            else if(memberExp.Member is FieldInfo)
            {
                var origField = (memberExp.Member as FieldInfo);
                origField.SetValue(_target, newMemberValue);
            }


            return this;
        }

        public Unpacker<TTarget> Take<T>(Expression<Func<TTarget, IEnumerable<T>>> applyToMember, Func<TTarget, int> countFactory )
        {
            if (applyToMember == null)
                return this;

            TTarget target = _target;

            // The count is taken from the target before anything is read, so it can depend on a
            // member set by an earlier Take. For example, t => t.Length works after Take(t =>
            // t.Length).
            var count = countFactory(target);
            Type resultType = null;
            object resultObject = null;
            if (applyToMember.Body is MemberExpression memberBody)
            {
                // The member's declared type picks the branch. Any type other than string or array
                // leaves resultObject null, and that null is then written to the member.
                resultType = memberBody.Type;
                if(resultType == typeof(string))
                {
                    byte[] bytes = new byte[count];
                    ReadFully(bytes, 0, count);
                    // Under ASCII, bytes above 0x7F decode to '?'. If the stream ends early, the
                    // tail stays as zero bytes, which decode to NUL characters.
                    resultObject = Encoding.ASCII.GetString(bytes);
                }
                else if (resultType.IsArray)
                {
                    T[] resultArray = new T[count];
                    for(int i = 0; i < resultArray.Length; i++)
                    {
                        // Each element is read with no context, so string or array elements read
                        // zero bytes.
                        resultArray.SetValue(ReadObject(typeof(T)), i);
                    }
                    resultObject = resultArray;
                }

                if(memberBody.Member is FieldInfo f)
                {
                    f.SetValue(target, resultObject);
                }
                else if (memberBody.Member is PropertyInfo p)
                {
                    p.SetValue(target, resultObject);
                }
            }

            return this;
        }

        public Unpacker<TTarget> Take<T>(Expression<Func<TTarget, IEnumerable<T>>> applyToMember, int count)
        {
            if (applyToMember == null)
                return this;

            Type resultType = null;
            object resultObj = null;

            if (applyToMember.Body is MemberExpression memberInfo)
            {
                if (memberInfo.Member is FieldInfo f)
                {
                    // The member's declared type, not T, decides the element type used below.
                    resultType = f.FieldType;
                }
                else if (memberInfo.Member is PropertyInfo p)
                {
                    resultType = p.PropertyType;
                }
            }

            if (resultType == typeof(string))
            {
                byte[] bytes = new byte[count];
                ReadFully(bytes, 0, count);
                resultObj = Encoding.ASCII.GetString(bytes, 0, count);
            }
            else if (resultType != null && resultType.IsArray)
            {
                // assume primitive types
                var primTypeInner = resultType.GetElementType();
                // Only primitive element types are accepted. Enum, struct, string or class
                // elements throw before any byte is read.
                if (!primTypeInner.IsPrimitive )
                    throw new ArgumentException("Cannot serialize array of non-primitive types");
                // Array.CreateInstance builds an array with the exact element type, so it can be
                // assigned to a member declared as, for example, ushort[]. A count of 5 for ushort
                // reads 10 bytes.
                var resultArray = Array.CreateInstance(primTypeInner, count);
                for (int i = 0; i < count; i++)
                {
                    resultArray.SetValue(ReadObject(primTypeInner), i);
                }
                resultObj = resultArray;
            }

            if (applyToMember.Body is MemberExpression memberBody)
            {
                {
                    if (memberBody.Member is PropertyInfo)
                    {
                        var propInf = (memberBody.Member as PropertyInfo);
                        // A read-only property is left unchanged, although its bytes have already
                        // been consumed.
                        if (propInf.CanWrite)
                            propInf.SetValue(_target, resultObj);
                    }
                    else if (memberBody.Member is FieldInfo)
                    {
                        var fieldInf = (memberBody.Member as FieldInfo);
                        fieldInf.SetValue(_target, resultObj);
                    }
                }
            }
            return this;
        }

        /// <summary>
        /// Returns the value boxed at the width that matches each primitive type. A type with no
        /// branch, such as IntPtr, returns null without reading.
        /// </summary>
        public object ReadPrimitive(Type t)
        {
            if (t == typeof(byte))
            {
                // This returns the int from ReadByte, not a byte; ReadObject converts it to byte
                // with Convert.ChangeType.
                return _stream.ReadByte();
            }
            else if (t == typeof(sbyte))
            {   
                return (sbyte)_stream.ReadByte();
            }
            else if (t == typeof(short))
            {
                var bytes = new byte[2];
                // ReadFully collects both bytes even from a stream that delivers them in pieces.
                // BitConverter then decodes them in the machine's byte order, the same order
                // BitConverter.GetBytes writes.
                ReadFully(bytes, 0, 2);
                return BitConverter.ToInt16(bytes, 0);
            }
            else if (t == typeof(ushort))
            {
                var bytes = new byte[2];
                ReadFully(bytes, 0, 2);
                return BitConverter.ToUInt16(bytes, 0);
            }
            else if (t == typeof(int))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return BitConverter.ToInt32(bytes, 0);
            }
            else if (t == typeof(uint))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return BitConverter.ToUInt32(bytes, 0);
            }
            else if (t == typeof(long))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return BitConverter.ToInt64(bytes, 0);
            }
            else if (t == typeof(ulong))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return BitConverter.ToUInt64(bytes, 0);
            }
            else if (t == typeof(float))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return BitConverter.ToSingle(bytes, 0);
            }
            else if (t == typeof(double))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return BitConverter.ToDouble(bytes, 0);
            }
            else if (t == typeof(bool))
            {
                // Any non-zero byte reads as true, and so does the -1 returned at end of stream.
                return Convert.ToBoolean(_stream.ReadByte());
            }
            else if (t == typeof(char))
            {
                // Each char takes one byte, so only values 0 to 255 come back. At end of stream,
                // the -1 makes Convert.ToChar throw OverflowException.
                return Convert.ToChar(_stream.ReadByte());
            }

            return null;
        }

        public T ReadPrimitive<T>()
        {
            if (typeof(T) == typeof(byte))
            {
                // The cast to byte before boxing matters: unboxing with (T)(object) needs the
                // exact boxed type, and a boxed int would throw InvalidCastException.
                return (T)(object)((byte)_stream.ReadByte());
            }
            else if (typeof(T) == typeof(sbyte))
            {
                return (T)(object)((sbyte)_stream.ReadByte());
            }
            else if (typeof(T) == typeof(short))
            {
                var bytes = new byte[2];
                ReadFully(bytes, 0, 2);
                return (T)(object)(BitConverter.ToInt16(bytes, 0));
            }
            else if (typeof(T) == typeof(ushort))
            {
                var bytes = new byte[2];
                ReadFully(bytes, 0, 2);
                return (T)(object)(BitConverter.ToUInt16(bytes, 0));
            }
            else if (typeof(T) == typeof(int))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return (T)(object)(BitConverter.ToInt32(bytes, 0));
            }
            else if (typeof(T) == typeof(uint))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return (T)(object)(BitConverter.ToUInt32(bytes, 0));
            }
            else if (typeof(T) == typeof(long))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return (T)(object)(BitConverter.ToInt64(bytes, 0));
            }
            else if (typeof(T) == typeof(ulong))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return (T)(object)(BitConverter.ToUInt64(bytes, 0));
            }
            else if (typeof(T) == typeof(float))
            {
                var bytes = new byte[4];
                ReadFully(bytes, 0, 4);
                return (T)(object)(BitConverter.ToSingle(bytes, 0));
            }
            else if (typeof(T) == typeof(double))
            {
                var bytes = new byte[8];
                ReadFully(bytes, 0, 8);
                return (T)(object)(BitConverter.ToDouble(bytes, 0));
            }
            else if (typeof(T) == typeof(bool))
            {
                return (T)(object)(Convert.ToBoolean(_stream.ReadByte()));
            }
            else if (typeof(T) == typeof(char))
            {
                return (T)(object)(Convert.ToChar(_stream.ReadByte()));
            }
            // A primitive with no branch returns default(T) without reading a byte.
            return default(T);
        }

        /// <summary>
        /// Returns the underlying integer rather than the enum value; ReadObject wraps it with
        /// Enum.ToObject. A type that is not an enum reads nothing and returns null.
        /// </summary>
        public object ReadEnum(Type t)
        {
            if(t.IsEnum)
            {
                var baseType = t.GetEnumUnderlyingType();
                if(baseType == typeof(byte))
                {
                    return (byte)_stream.ReadByte();
                }
                if (baseType == typeof(sbyte))
                {
                    return (sbyte)_stream.ReadByte();
                }
                if (baseType == typeof(short))
                {
                    var bytes = new byte[2];
                    ReadFully(bytes, 0, 2);
                    return BitConverter.ToInt16(bytes, 0);
                }
                if (baseType == typeof(ushort))
                {
                    var bytes = new byte[2];
                    ReadFully(bytes, 0, 2);
                    return BitConverter.ToUInt16(bytes, 0);
                }
                if (baseType == typeof(int))
                {
                    var bytes = new byte[4];
                    ReadFully(bytes, 0, 4);
                    return BitConverter.ToInt32(bytes, 0);
                }
                if (baseType == typeof(uint))
                {
                    var bytes = new byte[4];
                    ReadFully(bytes, 0, 4);
                    return BitConverter.ToUInt32(bytes, 0);
                }
                if (baseType == typeof(long))
                {
                    var bytes = new byte[8];
                    ReadFully(bytes, 0, 8);
                    return BitConverter.ToInt64(bytes, 0);
                }
                if (baseType == typeof(ulong))
                {
                    var bytes = new byte[8];
                    ReadFully(bytes, 0, 8);
                    return BitConverter.ToUInt64(bytes, 0);
                }
            }
            return null;
        }

        public T ReadEnum<T>()
        {
            if(typeof(T).IsEnum)
            {
                var baseType = typeof(T).GetEnumUnderlyingType();
                if (baseType == typeof(byte))
                {
                    // A boxed byte can be unboxed as an enum whose underlying type is byte, so
                    // this cast yields the enum directly. For an enum E : byte, a byte 2 in the
                    // stream gives the E whose value is 2.
                    return (T)(object)((byte)_stream.ReadByte());
                }
                if (baseType == typeof(sbyte))
                {
                    return (T)(object)((sbyte)_stream.ReadByte());
                }
                if (baseType == typeof(short))
                {
                    var bytes = new byte[2];
                    ReadFully(bytes, 0, 2);
                    return (T)(object)(BitConverter.ToInt16(bytes, 0));
                }
                if (baseType == typeof(ushort))
                {
                    var bytes = new byte[2];
                    ReadFully(bytes, 0, 2);
                    return (T)(object)(BitConverter.ToUInt16(bytes, 0));
                }
                if (baseType == typeof(int))
                {
                    var bytes = new byte[4];
                    ReadFully(bytes, 0, 4);
                    return (T)(object)(BitConverter.ToInt32(bytes, 0));
                }
                if (baseType == typeof(uint))
                {
                    var bytes = new byte[4];
                    ReadFully(bytes, 0, 4);
                    return (T)(object)(BitConverter.ToUInt32(bytes, 0));
                }
                if (baseType == typeof(long))
                {
                    var bytes = new byte[8];
                    ReadFully(bytes, 0, 8);
                    return (T)(object)(BitConverter.ToInt64(bytes, 0));
                }
                if (baseType == typeof(ulong))
                {
                    var bytes = new byte[8];
                    ReadFully(bytes, 0, 8);
                    return (T)(object)(BitConverter.ToUInt64(bytes, 0));
                }
            }
            return default(T);
        }

        /// <summary>
        /// T is the array type, such as int[], not the element type; any other T returns null
        /// without reading. A length of 3 with int[] reads 12 bytes.
        /// </summary>
        public Array ReadArray<T>(int length)
        {
            if (!typeof(T).IsArray)
                return null;
            var primT = typeof(T).GetElementType();
            var resultArray = Array.CreateInstance(primT, length);
            for (int i = 0; i < resultArray.Length; i++)
            {
                // Elements are read with no context, so string or array elements come back empty.
                resultArray.SetValue(ReadObject(primT), i);
            }
            return resultArray;
        }
        public object ReadArray(Type t, int length)
        {
            if (!t.IsArray)
                return null;
            var primT = t.GetElementType();
            var resultArray = Array.CreateInstance(primT, length);
            for (int i = 0; i < resultArray.Length; i++)
            {
                resultArray.SetValue(Convert.ChangeType(ReadObject(primT), primT), i);
            }
            return resultArray;
        }

        /// <summary>
        /// Builds a fresh instance with Activator.CreateInstance, which needs a public
        /// parameterless constructor. It then either hands the stream to the instance's Deserialize
        /// or fills its public declared members in turn.
        /// </summary>
        public object ReadClass(Type t)
        {            
                        
            if (t == null || !t.IsClass)
                return null;

            var resultObj = Activator.CreateInstance(t);

            // see if there is an inbuilt deserialization mechanism
            if(t.GetInterface(typeof(ISerializer).Name) != null)
            {
                // The interface is found by its simple name. Deserialize reads as many bytes as it
                // chooses, and the next read here starts where it stopped.
                var ser = resultObj as ISerializer;
                ser.Deserialize(_stream);
                return resultObj;
            }
            else
            {
                // deserialise via props and fields
                foreach (var prop in t.GetProperties(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Same flags and order as Packer.WriteObject: properties first, then fields,
                    // declared members only.
                    // The member's initial value sizes a string or array member. A read-only
                    // property's bytes are consumed but not applied, as in Take<T>.
                    var value = ReadObject(prop.PropertyType, prop.GetValue(resultObj));
                    if (prop.CanWrite)
                        prop.SetValue(resultObj, value);
                }
                foreach (var field in t.GetFields(BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly))
                {
                    // Fields are read after all properties, with each field's initial value as
                    // context. A field initialised to new byte[8] reads 8 bytes.
                    field.SetValue(resultObj, ReadObject(field.FieldType, field.GetValue(resultObj)));
                }
                    return resultObj;
            }

        }

        /// <summary>
        /// Under ASCII, each byte becomes one char and bytes above 0x7F become '?'. A length of 0
        /// reads nothing and returns an empty string.
        /// </summary>
        public string ReadString(int length)
        {            
            byte[] buf = new byte[length];
            ReadFully(buf, 0, length);
            return Encoding.ASCII.GetString(buf, 0, length);
        }

        public object ReadObject(Type t, object context = null)
        {
            if(t.IsPrimitive)
            {
                return Convert.ChangeType( ReadPrimitive(t), t);
            }
            else if(t.IsEnum)
            {
                // ReadEnum yields the underlying integer, and Enum.ToObject turns it into t. For
                // example, 1 becomes the member of t whose value is 1.
                return Enum.ToObject(t, ReadEnum(t));
            }
            else if(t == typeof(string))
            {
                // Nothing in the stream gives the length: context does, as a count or as the
                // current string, whose Length is read as in Take<T>. Without one nothing is read.
                return ReadString(GetContextLength(context));
            }
            else if(t.IsArray)
            {
                // The element count comes from context the same way.
                return ReadArray(t, GetContextLength(context));
            }
            else if(t.IsClass)
            {
                // Any class other than string or an array is read into a new instance, never into
                // an existing one.
                return ReadClass(t);
            }
            // Other value types are read back from their marshalled bytes, as Packer writes them.
            int size = System.Runtime.InteropServices.Marshal.SizeOf(t);
            var bytes = new byte[size];
            // ReadExactly throws EndOfStreamException if fewer than size bytes remain, whereas the
            // primitive reads leave missing bytes as zero.
            _stream.ReadExactly(bytes, 0, size);
            var ptr = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
            try
            {
                System.Runtime.InteropServices.Marshal.Copy(bytes, 0, ptr, size);
                // PtrToStructure builds a new boxed instance of t from the copied bytes. The
                // finally block frees the unmanaged block whether or not this throws.
                return System.Runtime.InteropServices.Marshal.PtrToStructure(ptr, t);
            }
            finally
            {
                System.Runtime.InteropServices.Marshal.FreeHGlobal(ptr);
            }
        }

        /// <summary>
        /// Examples: 5 gives 5, "abcd" gives 4, a 3-element array gives 3, and null or any other
        /// object gives 0.
        /// </summary>
        private static int GetContextLength(object context) =>
            context is int count ? count :
            context is string s ? s.Length :
            context is Array a ? a.Length : 0;

        public T ReadObject<T>(object context = null)
        {
            // The cast unboxes, so T must match the type read exactly. For a byte T, the value is
            // already a byte because of Convert.ChangeType in ReadObject.
            return (T)ReadObject(typeof(T), context);
        }

        /// <summary>
        /// Reads the member's next value and writes it back into the target. A read-only property's
        /// bytes are consumed, but its value is kept.
        /// </summary>
        public Unpacker<TTarget> Take<T>(Expression<Func<TTarget, T>> applyToMember)
        {
            if (!(applyToMember.Body is MemberExpression memberExp))
                return this;

            object value = ReadMemberValue(applyToMember);

            if (applyToMember.Body is MemberExpression memberInfo)
            {
                if (memberInfo.Member is PropertyInfo)
                {
                    var propInf = (memberInfo.Member as PropertyInfo);
                    if (propInf.CanWrite)
                        propInf.SetValue(_target, value);
                }
                else if (memberInfo.Member is FieldInfo)
                {
                    var fieldInf = (memberInfo.Member as FieldInfo);
                    fieldInf.SetValue(_target, value);
                }
            }

            return this;
        }

        /// <summary>
        /// T, the lambda's result type, chooses the read. Primitives and enums read at fixed
        /// widths, strings and arrays use the member's current length, and anything else goes to
        /// ReadObject with no context. For strings and arrays, the lambda is compiled again on
        /// every call.
        /// </summary>
        private object ReadMemberValue<T>(Expression<Func<TTarget, T>> applyToMember)
        {
            object value = null;
            if(typeof(T).IsPrimitive)
            {
                value = ReadPrimitive<T>();               
            }
            else if(typeof(T).IsEnum)
            {
                value = ReadEnum<T>();
            }
            else if(typeof(T) == typeof(string))
            {
                var straff = applyToMember.Compile().Invoke(_target);
                // A null current string throws, so a string member must be initialised first. For
                // example, a 6-character value reads 6 bytes.
                if (straff == null || straff.GetType() != typeof(string))
                    throw new Exception("Something wack happened with string casting");
                var bb = (straff as string)?.Length ?? 0;
                value = ReadString(bb);
            }
            else if(typeof(T).IsArray)
            {                
                var o = applyToMember.Compile().Invoke(_target);
                if (!o.GetType().IsArray)
                    throw new Exception("Something really wack happened");
                // The current array's length sets how many elements are read, so an int[4] member
                // reads 16 bytes. ReadArray returns a new array rather than filling the old one.
                value = ReadArray(typeof(T), (((o as Array)?.Length) ?? 0));
            }
            else
            {
                // Structs and classes land here: ReadClass builds a class fresh, and a struct is
                // read from its marshalled bytes.
                value = ReadObject(typeof(T));
            }

            return value;
        }      
    }
}
