/*
 * Extension methods that classify ESeries messages and arrays and pull typed values out of them
 * without throwing. Classification uses a fixed list of concrete message types or the element
 * type's Id. The Try and Is-style members report failure by returning false: they catch exceptions
 * from conversions, casts and reads, and leave their out value null or default. Raw byte payloads
 * become structs by reading the leading bytes of each ESeriesRawData, and TryCastSequence calls
 * TryCast for each element in turn.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using SyveVik.Devices.ESeries.Abstractions.Messages;

namespace SyveVik.Devices.ESeries.Messages.Default.Extensions
{
    public static partial class ESeriesMessageValidationExtensions
    {
        public static bool IsValue(this ESeriesMessage message)
        {
            // A null message matches no type pattern and falls to default, returning false;
            // ESeriesInvalidMessage is listed with the scalar types, so it also counts as a value.
            switch (message)
            {
                case ESeriesInvalidMessage _:
                case ESeriesBoolean _:
                case ESeriesFloat32 _:
                case ESeriesFloat64 _:
                case ESeriesInt16 _:
                case ESeriesInt32 _:
                case ESeriesInt64 _:
                case ESeriesInt8 _:
                case ESeriesRawData _:
                case ESeriesString _:
                case ESeriesUInt16 _:
                case ESeriesUInt32 _:
                case ESeriesUInt64 _:
                case ESeriesUInt8 _:
                    return true;
                default:
                    return false;
            }
        }

        public static bool IsValue(this ESeriesArray array)
        {
            // Element type Ids up to and including 12 count as values; 13 is checked separately by
            // IsMapArray, and larger Ids match neither method.
            return array.ElementType.Id <= 12;
        }

        public static bool IsMapArray(this ESeriesArray array)
        {
            return array.ElementType.Id == 13;
        }

        public static bool IsCompound(this ESeriesMessage message)
        {
            // Anything outside IsValue's list, including a null message, is reported as compound.
            return !message.IsValue();
        }

        public static bool TryDeserializeSequence<T>(this IEnumerable<ESeriesRawData> source, Func<ReadOnlyMemory<byte>, T> conversion, out T[] sequence)
        {
            // Stays null unless every conversion succeeds, because sequence is only assigned after
            // the loop.
            sequence = default;

            if(source == null)
                return false;

            try
            {
                var sourceArray = source as ESeriesRawData[] ?? source.ToArray();
                // An empty source yields false rather than an empty array.
                if (sourceArray.Any() == false)
                    return false;

                var list = new List<T>();

                foreach (var element in source)
                    list.Add(conversion(element.Value));

                sequence = list.ToArray();
            }
            catch (Exception)
            {
                // Any exception thrown by conversion, for example on a payload it cannot parse,
                // discards the whole sequence and is reported as false.
                return false;
            }

            return true;
        }

        public static bool TryCastSequence<TStruct>(this IEnumerable<ESeriesRawData> source, out TStruct[] sequence) where TStruct : struct
        {
            sequence = default;

            if(source == null)
                return false;

            var sourceArray = source as ESeriesRawData[] ?? source.ToArray();
            if (sourceArray.Any() == false)
                return false;

            // Check if all of the sequence of bytes length is divisible by the size of the type requested to cast sequence
            var totalLength = sourceArray.Sum(s => s.Length);
            // Example: payloads of 4 and 2 bytes with TStruct int give 6 % 4 = 2, so the method
            // fails before allocating; payloads of 4, 4 and 4 give 12 % 4 = 0 and continue.
            if (totalLength % Unsafe.SizeOf<TStruct>() > 0)
                return false;

            var success = true;
            var index = 0;
            var sequenceLength = sourceArray.Length;
            sequence = new TStruct[sequenceLength];

            // Each element yields one struct read from its own payload. The loop stops at the
            // first element TryCast rejects; sequence stays assigned with that slot and later ones
            // left default, and false is returned.
            while (success && index < sequenceLength)
            {
                success = TryCast(sourceArray.ElementAt(index), out sequence[index]);
                index++;
            }

            return success;
        }

        public static bool TryCast<TStruct>(this ESeriesRawData raw, out TStruct value) where TStruct : struct
        {
            value = default;

            try
            {
                // Reads only the first Unsafe.SizeOf<TStruct>() bytes, so an 8-byte payload read
                // as int uses its first 4 bytes; a shorter span throws, and the catch turns that
                // into false.
                value = MemoryMarshal.Read<TStruct>(raw.Value.Span);
            }
            catch (Exception )
            {
                return false;
            }

            return true;
        }

        public static bool ElementTypeIs<TElementType>(this ESeriesArray array, TElementType type) where TElementType : Enumeration, new()
        {
            // A null array skips GetElementType and compares null with type.
            return array?.GetElementType<TElementType>() == type;
        }

        public static bool ElementsAre<TMessage>(this ESeriesArray array, out TMessage[] elements) where TMessage : ESeriesMessage, new()
        {
            elements = null;

            try
            {
                var seq = array?.Value?.ToArray();
                if (seq == null || seq.Any() == false)
                    return false;

                // Only the first element is type-checked; a later element of another type makes
                // Cast throw during ToArray, and the catch turns that into false.
                if (seq.First() is not TMessage)
                    return false;

                elements = seq.Cast<TMessage>().ToArray();

            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool ElementsAre<TMessage>(this ESeriesDynamicArray array, out TMessage[] elements) where TMessage : ESeriesMessage, new()
        {
            elements = null;

            try
            {
                var seq = array?.Value?.ToArray();
                if (seq == null || seq.Any() == false)
                    return false;

                // Unlike the ESeriesArray overload, every element's Message is checked before
                // casting, so mixed content fails here without throwing.
                if (!seq.All(e => e.Message is TMessage))
                    return false;

                elements = seq.Select(e => e.Message).Cast<TMessage>().ToArray();
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }

        public static bool MapTypeIs<TMessageType>(this ESeriesMap map, TMessageType type) where TMessageType : Enumeration, new()
        {
            // A null map or a null result from GetType gives false instead of throwing.
            return map?.GetType<TMessageType>()?.IdEquals(type) ?? (bool?) null ?? false;
        }

        public static bool KeyIs<TMessageMapKey>(this ESeriesMap map, TMessageMapKey key) where TMessageMapKey : Enumeration, new()
        {
            return map?.GetKey<TMessageMapKey>()?.IdEquals(key) ?? (bool?) null ?? false;
        }

        public static bool KeyIs(this ESeriesMap map, Enumeration key) => map?.Key?.IdEquals(key) ?? (bool?) null ?? false;

        public static bool MessageIs<TMessage>(this ESeriesMap map, out TMessage message) where TMessage : ESeriesMessage
        {
            message = default;
            // message is reset first so it holds default when map or its Message is null and Is is
            // never called.
            return map?.Message?.Is(out message) ?? (bool?) null ?? false;
        }
        public static bool BodyIs<T>(this IESeriesRoutedMessage message, out T item) where T : ESeriesMessage
        {
            item = default;
            // Walks TypedMessage, then Message; a null at any level returns false with item left
            // default.
            return message?.TypedMessage?.Message?.Is(out item) ?? (bool?)null ?? false;
        }

        public static IEnumerable<T> ElementsAs<T>(this ESeriesDynamicArray array) where T : ESeriesMessage
        {
            // As an iterator, this reads array.Value only when enumeration starts, so a null array
            // throws then rather than at the call.
            var arrayList = array.Value;
            
            foreach (var item in arrayList)
            {
                // Both checks run for each item. A T wrapped in an ESeriesTypedMessage is yielded,
                // and the item itself is also yielded if it is a T, so one item yields twice when
                // both checks succeed.
                if (item.Is(out ESeriesTypedMessage message))
                {
                    if (message.Message.Is(out T innerItem))
                    {
                        yield return innerItem;
                    }
                }

                if (item.Is(out T tItem))
                    yield return tItem;
            }
        }
        
        public static IEnumerable<T> ElementsAs<T>(this ESeriesArray array) where T : ESeriesMessage
        {
            var arrayList = array.Value;

            foreach (var item in arrayList)
            {
                // Items for which Is fails are skipped silently, so the result can be shorter than
                // the array; this overload does not unwrap typed messages.
                if (item.Is(out T tItem))
                    yield return tItem;
            }
        }
    }
}
