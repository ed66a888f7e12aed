/*
 * Builds resolver-typed ESeries messages as extension methods on IESeriesMessageResolver: scalars,
 * strings, raw bytes, XML, JSON, key/value maps, and fixed, timed and dynamic arrays. Most helpers
 * pass a configuring delegate to the resolver's CreateTyped. Others build the message object first
 * and hand it to TypeMessage, or to the CreateMap overload that looks up its type code with
 * TryGetType. Map helpers produce one typed value and copy its Type and Message into an
 * ESeriesMap. Array helpers take the element type code from one resolver-created element and fill
 * the remaining slots with plain instances.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;
using System.Xml.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SyveVik.Devices.ESeries.Abstractions.MessageHandling;

#pragma warning disable 1591

namespace SyveVik.Devices.ESeries.Messages.Default.Extensions
{
    /// <summary>
    /// Holds no state; every helper works only through the resolver it extends and the arguments it
    /// is given.
    /// </summary>
    public static class MessageResolverExtensions
    {
        /// <summary>
        /// Passes a delegate that does nothing, so the invalid message keeps whatever values the
        /// resolver gives it at creation.
        /// </summary>
        public static ESeriesTypedMessage CreateInvalid(this IESeriesMessageResolver resolver)
        {
            return resolver.CreateTyped<ESeriesInvalidMessage>(_ => { });
        }

        /// <summary>
        /// This and the scalar helpers that follow share one pattern: the delegate stores the
        /// argument in Value, and the resolver supplies the matching type code for the message
        /// class.
        /// </summary>
        public static ESeriesTypedMessage CreateUInt8(this IESeriesMessageResolver resolver, byte value)
        {
            return resolver.CreateTyped<ESeriesUInt8>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateInt8(this IESeriesMessageResolver resolver, sbyte value)
        {
            return resolver.CreateTyped<ESeriesInt8>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateUInt16(this IESeriesMessageResolver resolver, ushort value)
        {
            return resolver.CreateTyped<ESeriesUInt16>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateInt16(this IESeriesMessageResolver resolver, short value)
        {
            return resolver.CreateTyped<ESeriesInt16>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateUInt32(this IESeriesMessageResolver resolver, uint value)
        {
            return resolver.CreateTyped<ESeriesUInt32>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateInt32(this IESeriesMessageResolver resolver, int value)
        {
            return resolver.CreateTyped<ESeriesInt32>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateUInt64(this IESeriesMessageResolver resolver, ulong value)
        {
            return resolver.CreateTyped<ESeriesUInt64>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateInt64(this IESeriesMessageResolver resolver, long value)
        {
            return resolver.CreateTyped<ESeriesInt64>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateFloat32(this IESeriesMessageResolver resolver, float value)
        {
            return resolver.CreateTyped<ESeriesFloat32>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateFloat64(this IESeriesMessageResolver resolver, double value)
        {
            return resolver.CreateTyped<ESeriesFloat64>(r => r.Value = value);
        }

        public static ESeriesTypedMessage CreateBool(this IESeriesMessageResolver resolver, bool value)
        {
            return resolver.CreateTyped<ESeriesBoolean>(r => r.Value = value);
        }

        /// <summary>
        /// Create an <see cref="ESeriesString"/>
        /// </summary>
        /// <param name="resolver">Instance</param>
        /// <param name="value">Value to use</param>
        /// <returns>New instance of type <see cref="ESeriesString"/> </returns>
        public static ESeriesTypedMessage CreateString(this IESeriesMessageResolver resolver, string value)
        {
            // A null string is stored as given; nothing here replaces it with an empty one.
            return resolver.CreateTyped<ESeriesString>(r => r.Value = value);
        }

        /// <summary>
        /// The length is passed separately because the owner's memory may be longer than the
        /// meaningful data. The owner is handed to ESeriesRawData rather than disposed here.
        /// </summary>
        public static ESeriesTypedMessage CreateRawMap<TMessageMapKey>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, IMemoryOwner<byte> dataOwner, int length)
            where TMessageMapKey : Enumeration, new()
        {
            return resolver.CreateMap(mapKey, new ESeriesRawData(dataOwner, length));
        }

        /// <summary>
        /// Wraps the caller's memory directly, so later changes to the underlying buffer are
        /// visible through the message.
        /// </summary>
        public static ESeriesTypedMessage CreateRawMap<TMessageMapKey>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, ReadOnlyMemory<byte> data)
            where TMessageMapKey : Enumeration, new()
        {
            return resolver.CreateMap(mapKey, new ESeriesRawData(data));
        }

        public static ESeriesTypedMessage CreateRawMap<TMessageMapKey, TStruct>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, ref TStruct element)
            where TMessageMapKey : Enumeration, new()
            where TStruct : struct
        {
            // The size is the struct's unmanaged size including padding; a struct with an int and
            // a short measures 8 bytes, not 6.
            var size = Unsafe.SizeOf<TStruct>();
            // Rent may return a larger block, which is why size, not the block length, is passed
            // to ESeriesRawData below.
            var memoryOwner = MemoryPool<byte>.Shared.Rent(size);
            // Copies the struct's bytes in memory layout and machine byte order.
            // MemoryMarshal.Write throws ArgumentException if TStruct contains reference fields.
            MemoryMarshal.Write(memoryOwner.Memory.Span, ref element);
            // The rented owner is not disposed here; it goes into ESeriesRawData, so returning it
            // to the pool depends on that object.
            return resolver.CreateMap(mapKey, new ESeriesRawData(memoryOwner, size));
        }

        /// <summary>
        /// Create an <see cref="ESeriesString"/>
        /// </summary>
        /// <param name="resolver">Instance</param>
        /// <param name="mapKey">The key associated with the value</param>
        /// <param name="value">Value to use</param>
        /// <returns>New instance of type <see cref="ESeriesString"/> </returns>
        public static ESeriesTypedMessage CreateStringMap<TMessageMapKey>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, string value)
            where TMessageMapKey : Enumeration, new()
        {
            // Builds the string message directly rather than through the resolver, then relies on
            // CreateMap to look up its type code.
            return resolver.CreateMap(mapKey, new ESeriesString(value));
        }

        /// <summary>
        /// Create an <see cref="ESeriesMap"/> with an empty <see cref="ESeriesMap.Message"/>
        /// </summary>
        /// <param name="resolver">resolver instance</param>
        /// <param name="mapKey">The key associated with the value</param>
        /// <typeparam name="TMessageMapKey">Map key type that defines/describes the message in the <see cref="ESeriesMap.Message"/> property</typeparam>
        /// <returns></returns>
        public static ESeriesTypedMessage CreateEmptyMap<TMessageMapKey>(this IESeriesMessageResolver resolver,TMessageMapKey mapKey) where TMessageMapKey : Enumeration, new()
        {
            // Uses the shared ESeriesInvalidMessage.Default instance as the placeholder value, so
            // every empty map made here refers to the same object.
            return resolver.CreateMap(mapKey, ESeriesInvalidMessage.Default);
        }
        
        public static ESeriesTypedMessage CreateMap<TMessageMapKey>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, ESeriesMessage message)
            where TMessageMapKey : Enumeration, new()
        {
            // When the resolver has no type code for the value's class, the result is default
            // rather than an exception, so callers must check for it.
            if (!resolver.TryGetType(message, out var messageType))
                return default;

            // The inner typed message carries the looked-up type code for the value, and
            // TypeMessage then supplies the type for the outer map itself.
            return resolver.TypeMessage(new ESeriesMap(mapKey,new ESeriesTypedMessage(messageType,message)));
        }

        /// <summary>
        /// The factory runs inside the map's configure delegate and receives the same resolver, so
        /// it is called only when CreateTyped invokes that delegate.
        /// </summary>
        public static ESeriesTypedMessage CreateMap<TMessageMapKey>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey, Func<IESeriesMessageResolver,ESeriesTypedMessage> valueFactory)
            where TMessageMapKey : Enumeration, new()
        {
            return resolver.CreateTyped<ESeriesMap>(map =>
            {
                map.SetKey(mapKey);
                var messageValue = valueFactory(resolver);
                // Copying Type together with Message keeps the map's recorded value type
                // consistent with the value it holds.
                map.Type = messageValue.Type;
                map.Message = messageValue.Message;
            });
        }
        /// <summary>
        /// Create a key/value pair
        /// </summary>
        /// <param name="resolver">The resolver used to find the type of the message value</param>
        /// <param name="mapKey">The key to associate with the value</param>
        /// <param name="config">The value to associate with the key</param>
        /// <typeparam name="TMessageValueType">The type of the value</typeparam>
        /// <returns>The new <see cref="ESeriesTypedMessage"/> instance</returns>
        public static ESeriesTypedMessage CreateMap<TMessageValueType>(this IESeriesMessageResolver resolver, Enumeration mapKey,Action<TMessageValueType> config)
        where TMessageValueType : ESeriesMessage, new()
        {
            // Unlike the generic overloads, which call SetKey, this one takes a non-generic
            // Enumeration and assigns Key directly.
            return resolver.CreateTyped<ESeriesMap>(map =>
            {
                map.Key = mapKey;
                // The value is constructed and configured first, and only then typed by the
                // resolver. TypeMessage therefore sees the configured object.
                var message = new TMessageValueType();
                config(message);
                var messageValue = resolver.TypeMessage(message);
                map.Type = messageValue.Type;
                map.Message = messageValue.Message;
            });
        }
       
        public static ESeriesTypedMessage CreateMap<TMessageMapKey,TMessageValueType>(this IESeriesMessageResolver resolver, TMessageMapKey mapKey,Action<TMessageValueType> configure)
        where TMessageValueType : ESeriesMessage, new()
        where TMessageMapKey : Enumeration, new()
        {
            return resolver.CreateTyped<ESeriesMap>(map =>
            {
                map.SetKey(mapKey);
                // The value goes through the resolver's CreateTyped with the caller's configure
                // delegate, the same path the scalar helpers use.
                var messageValue = resolver.CreateTyped(configure);
                map.Type = messageValue.Type;
                map.Message = messageValue.Message;
            });
        }
        /// <summary>
        /// Create array
        /// </summary>
        /// <param name="resolver"></param>
        /// <param name="creationDelegate">A delegate that returns the array elements</param>
        /// <typeparam name="TMessageType"></typeparam>
        /// <returns></returns>
        /// <exception cref="ArgumentException"></exception>
        public static ESeriesTypedMessage CreateArray<TMessageType>(this IESeriesMessageResolver resolver,
            Func<IEnumerable<TMessageType>> creationDelegate)
            where TMessageType : ESeriesMessage
        {
            // The delegate is invoked exactly once, and its sequence is handed to ESeriesArray
            // unchanged. A lazy sequence is not enumerated here.
            var values = creationDelegate();
            if (values == null) throw new ArgumentNullException(nameof(values));
            // The type code is looked up from TMessageType, not from the elements' runtime
            // classes. A sequence of subclasses is therefore recorded under the declared element
            // type.
            if (!resolver.TryGetType<TMessageType>(out var arrayType))
            {
                throw new ArgumentException(
                $"A type code was not found for message type '{typeof(TMessageType).Name}'");
            }

            var arrayValue = new ESeriesArray(arrayType, values);
            return resolver.TypeMessage(arrayValue);
        }
        /// <summary>
        /// Create an array of given message type
        /// </summary>
        /// <param name="resolver">This resolver instance</param>
        /// <param name="length">The <see cref="ESeriesArray.Length"/> property</param>
        /// <typeparam name="TMessageType">The array element type</typeparam>
        /// <returns>A new <see cref="ESeriesTypedMessage"/> instance of <see cref="ESeriesArray"/> type</returns>
        public static ESeriesTypedMessage CreateArray<TMessageType>(this IESeriesMessageResolver resolver,
            ushort length)
        where TMessageType : ESeriesMessage, new()
        {
            // Fills every slot with a new element, so the array always holds exactly length
            // non-null entries.
            return resolver.CreateTyped<ESeriesArray>(array =>
            {
                array.Length = length;
                var values = new ESeriesMessage[length];
                // Creates one element through the resolver only to learn its type code. This runs
                // even for length 0, where the element is then discarded.
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
                // With length 3, slot 0 holds the resolver-created element and slots 1 and 2 hold
                // plain new TMessageType instances that the resolver did not configure.
                if (length > 0) values[0] = typedMessage.Message;
                for (int i = 1; i < length; i++)
                {
                    values[i] = new TMessageType();
                }

                // Value is set after Length and ElementType, so all three describe the same filled
                // array when the delegate returns.
                array.Value = values;
            });
        }
        /// <summary>
        /// Create an array of given message type
        /// </summary>
        /// <param name="resolver">This resolver instance</param>
        /// <param name="length">The <see cref="ESeriesArray.Length"/> property</param>
        /// <param name="configure">A delegate that takes the array elements after they have been created</param>
        /// <typeparam name="TMessageType">The array element type</typeparam>
        /// <returns>A new <see cref="ESeriesTypedMessage"/> instance of <see cref="ESeriesArray"/> type</returns>
        public static ESeriesTypedMessage CreateArray<TMessageType>(this IESeriesMessageResolver resolver,
            ushort length, Action<IEnumerable<TMessageType>> configure)
            where TMessageType : ESeriesMessage, new()
        {
            return resolver.CreateTyped<ESeriesArray>(array =>
            {
                array.Length = length;
                var values = new ESeriesMessage[length];
                // Element zero comes from the resolver and supplies ElementType, as in the
                // overload above.
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
                if (length > 0) values[0] = typedMessage.Message;
                for (int i = 1; i < length; i++)
                {
                    values[i] = new TMessageType();
                }

                array.Value = values;
                // Cast is lazy and yields the same element objects stored in Value, so changes
                // made while enumerating it alter the array's contents. The configure delegate
                // runs only after Value has been set.
                configure(array.Value.Cast<TMessageType>());
            });
        }
        /// <summary>
        /// Create an array of given message type
        /// </summary>
        /// <param name="resolver">This resolver instance</param>
        /// <param name="length">The <see cref="ESeriesArray.Length"/> property</param>
        /// <param name="configure">A delegate that configures each element with its index</param>
        /// <typeparam name="TMessageType">The array element type</typeparam>
        /// <returns>A new <see cref="ESeriesTypedMessage"/> instance of <see cref="ESeriesArray"/> type</returns>
        public static ESeriesTypedMessage CreateArray<TMessageType>(this IESeriesMessageResolver resolver,
            ushort length, Action<int, TMessageType> configure)
            where TMessageType : ESeriesMessage, new()
        {
            return resolver.CreateTyped<ESeriesArray>(array =>
            {
                array.Length = length;
                var values = new ESeriesMessage[length];
                // The resolver-created element is cast back to TMessageType for configuration.
                // That cast holds as long as CreateTyped returns the TMessageType instance it
                // built.
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
               // Configuration runs in index order, 0 first on the resolver-created element, then
               // 1 through length minus 1 on fresh instances. Each element is configured before it
               // is stored.
               if (length > 0)
               {
                   configure(0,(TMessageType) typedMessage.Message);
                   values[0] = typedMessage.Message;
               }
                for (int i = 1; i < length; i++)
                {
                    var instance = new TMessageType();
                    configure(i, instance);
                    values[i] = instance;
                }

                array.Value = values;
            });
        }



        /// <summary>
        /// Create an time array of element messages
        /// </summary>
        /// <param name="resolver"></param>
        /// <param name="frequency"></param>
        /// <param name="length"></param>
        /// <typeparam name="TMessageType"></typeparam>
        /// <returns></returns>
        public static ESeriesTypedMessage CreateTimeArray<TMessageType>(this IESeriesMessageResolver resolver,
            float frequency,
            ushort length)
            where TMessageType : ESeriesMessage, new()
        {
            // Same construction as the plain fixed-length array, with Frequency also recorded.
            // Frequency is stored as given, with no check for zero or negative values.
            return resolver.CreateTyped<ESeriesTimeArray>(array =>
            {
                array.Length = length;
                array.Frequency = frequency;
                var values = new ESeriesMessage[length];
                // Element zero again provides the type code; with length 0 the array is empty but
                // still has ElementType set.
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
                if (length > 0) values[0] = typedMessage.Message;
                for (int i = 1; i < length; i++)
                {
                    values[i] = new TMessageType();
                }

                array.Value = values;
            });
        }
        public static ESeriesTypedMessage CreateTimeArray<TMessageType>(this IESeriesMessageResolver resolver,
            float frequency,
            ushort length, Action<IEnumerable<TMessageType>> configure)
            where TMessageType : ESeriesMessage, new()
        {
            return resolver.CreateTyped<ESeriesTimeArray>(array =>
            {
                array.Length = length;
                array.Frequency = frequency;
                var values = new ESeriesMessage[length];
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
                if (length > 0) values[0] = typedMessage.Message;
                for (int i = 1; i < length; i++)
                {
                    values[i] = new TMessageType();
                }

                array.Value = values;
                // The delegate receives a lazy cast over the local values array rather than
                // array.Value. Its changes reach the message's elements because both refer to the
                // same element objects.
                configure(values.Cast<TMessageType>());
            });
        }
        
        public static ESeriesTypedMessage CreateTimeArray<TMessageType>(this IESeriesMessageResolver resolver,
            float frequency,
            ushort length, Action<float,int, TMessageType> configure)
            where TMessageType : ESeriesMessage, new()
        {
            // Each call to configure receives the same frequency value alongside the element
            // index.
            return resolver.CreateTyped<ESeriesTimeArray>(array =>
            {
                array.Length = length;
                array.Frequency = frequency;
                var values = new ESeriesMessage[length];
                var typedMessage = resolver.CreateTyped(new Action<TMessageType>(_ => { }));
                array.ElementType = typedMessage.Type;
                // For length 2, configure runs as (frequency, 0, resolver element) and then
                // (frequency, 1, new instance), and each element is stored right after its call.
                if (length > 0)
                {
                    configure(frequency,0,(TMessageType)typedMessage.Message);
                    values[0] = typedMessage.Message;
                }
                for (int i = 1; i < length; i++)
                {
                    var instance = new TMessageType();
                    configure(frequency,i, instance);
                    values[i] = instance;
                }

                array.Value = values;
            });
        }

        /// <summary>
        /// Create a dynamic array from a collection of typed messages
        /// </summary>
        /// <param name="resolver">Resolver instance</param>
        /// <param name="messages">A collection of typed messages</param>
        /// <returns></returns>
        public static ESeriesTypedMessage CreateDynamicArray(this IESeriesMessageResolver resolver,
            IEnumerable<ESeriesTypedMessage> messages)
        {
            // The typed messages are passed to ESeriesDynamicArray unchanged, so the elements can
            // carry different types, unlike the fixed arrays above.
            var arrayValue = new ESeriesDynamicArray(messages);
            return resolver.TypeMessage(arrayValue);
        }

        /// <summary>
        /// A null array becomes a default ReadOnlyMemory, which the overload below turns into an
        /// empty value of length 0.
        /// </summary>
        public static ESeriesTypedMessage CreateRawData(this IESeriesMessageResolver resolver, byte[] memory = null)
        {
            // The byte array is wrapped without copying, so the message shares the caller's
            // buffer.
            return CreateRawData(resolver, new ReadOnlyMemory<byte>(memory));
        }

        public static ESeriesTypedMessage CreateRawData(this IESeriesMessageResolver resolver, ReadOnlyMemory<byte> memory = default )
        {
            return resolver.CreateTyped<ESeriesRawData>(m =>
            {
                // Default memory is replaced by Empty, so both a missing argument and a null array
                // give Length 0 and an empty Value.
                var value = memory.Equals(default) ? ReadOnlyMemory<byte>.Empty : memory;
                // The length is narrowed to ushort without a checked context. A 70000-byte input
                // records Length 4464 while Value still spans all 70000 bytes.
                m.Length = (ushort) value.Length;
                m.Value = value;
            });
        }

        public static ESeriesTypedMessage CreateRawData(this IESeriesMessageResolver resolver,
            IMemoryOwner<byte> owner, int length)
        {
            // The owner and length go straight into ESeriesRawData and are typed afterwards,
            // matching the first CreateRawMap overload.
            return resolver.TypeMessage(new ESeriesRawData(owner, length));
        }

        /// <summary>
        /// Wraps the provided XElement, or an empty "None" element when none is given
        /// </summary>
        /// <param name="resolver"></param>
        /// <param name="xml"></param>
        /// <returns></returns>
        public static ESeriesTypedMessage CreateXml(this IESeriesMessageResolver resolver, XElement xml = null)
        {
            // The fallback element is created on each call, so separate calls never share a "None"
            // element.
            var elt = xml ?? new XElement("None");
            return resolver.CreateTyped<ESeriesXml>(m => { m.Element = elt; });
        }

        public static ESeriesTypedMessage CreateJson(this IESeriesMessageResolver resolver, object json)
        {
            // A JContainer argument falls through every branch and is stored as the same object
            // the caller passed.
            object jobj = json;
            
            // String input is parsed with Newtonsoft's untyped DeserializeObject; malformed text
            // throws from the parser before any message is created.
            if (json is string str)
            {
                // The parsed result is stored without checking that it is a container, so JSON
                // text holding a bare value is accepted as well.
                jobj = JsonConvert.DeserializeObject(str);
            }
            else if (json is byte[] bin)
            {
                // The bytes are read as UTF-8 text before parsing.
                jobj = JsonConvert.DeserializeObject(Encoding.UTF8.GetString(bin));
            }
            else if (!(json is JContainer))
            {
                // A null argument matches none of the type tests and lands here, so CreateJson
                // rejects null with an ArgumentException.
                throw new ArgumentException("argument must be a string, binary encoding of a string, or JContainer",
                    nameof(json));
            }
            // The delegate captures the already-converted object, so parsing happens once, before
            // the resolver creates the message.
            return resolver.CreateTyped<ESeriesJson>(m => { m.Json = jobj; });
        }
        
    }
}
