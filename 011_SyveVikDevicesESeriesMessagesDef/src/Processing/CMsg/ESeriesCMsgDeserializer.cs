/*
 * Turns the colon-separated text form of a routed message into an IESeriesRoutedMessage. An
 * optional title before the first '|' is split off and later stored as server-header metadata.
 * Header fields are read in a fixed order, and their names are turned into enumeration values
 * through the enumeration resolver's NameResolver. The pieces left after the header go to a nested
 * deserializer that walks them with one shared cursor, recursing through container values and
 * creating element messages through the message resolver. A name that cannot be resolved raises
 * CMsgDeserializationException, while malformed numbers surface as the parse methods' own
 * exceptions.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Pipelines;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.CMsg
{
    /// <summary>
    /// Holds the two resolvers needed for header and body parsing; instances come only from Create
    /// because the constructor is private.
    /// </summary>
    public class ESeriesCMsgDeserializer
    {
        private readonly IESeriesEnumerationResolver _enumerationResolver;
        private readonly IESeriesMessageResolver _messageResolver;

        /// <summary>
        /// Create a new CMsg deserializer from the given resolvers
        /// </summary>
        /// <returns>A new instance of <see cref="ESeriesCMsgDeserializer"/></returns>
        public static ESeriesCMsgDeserializer Create(IESeriesEnumerationResolver enumerationResolver, IESeriesMessageResolver messageResolver) =>
            new ESeriesCMsgDeserializer(enumerationResolver, messageResolver);


        /// <summary>
        /// Stores the resolvers as given; nothing here checks them, so a null resolver only fails
        /// once a name is looked up.
        /// </summary>
        private ESeriesCMsgDeserializer(IESeriesEnumerationResolver enumerationResolver, IESeriesMessageResolver messageResolver)
        {
            _enumerationResolver = enumerationResolver;
            _messageResolver = messageResolver;
        }

        /// <summary>
        /// Example trace: "T|1:0:P:3:C:0:I:K:M:..." gives title "T", version 1, flags 0, prefix
        /// name "P", location number 3, component name "C", instance 0, interface name "I", class
        /// name "K", message type name "M", and everything after that becomes the body; a version 2
        /// V2 message carries one more numeric class-instance piece between class and message type.
        /// </summary>
        public IESeriesRoutedMessage DeserializeCMsg(string cmsgText)
        {
            string messageTitle = null;
            string cmsgValue = cmsgText;
            // Only the first '|' splits, so any later '|' stays inside the value; with no '|' the
            // whole text is the value and no title metadata is added.
            if (cmsgText.Contains('|'))
            {
                messageTitle = cmsgText.Substring(0, cmsgText.IndexOf('|'));
                cmsgValue = cmsgText.Substring(cmsgText.IndexOf('|') + 1);
            }

            // Header and body share this one split, so every field and every body value is exactly
            // one piece; too few pieces ends in an IndexOutOfRangeException rather than a
            // CMsgDeserializationException.
            var headerComponents = cmsgValue.Split(':');
            var routedMessage = ESeriesRoutedMessageFactory.Create();
            // Null when the factory returns any other type, and then the class-instance piece is
            // not read even when the version is 2.
            var idMessage = routedMessage as ESeriesRoutedMessageV2;

            // Each read post-increments the cursor, which is why every error message uses index -
            // 1 to quote the piece just consumed.
            var index = 0;
            // The version is used only to decide whether a class instance follows; any value other
            // than 2 is read with the version 1 layout.
            var version = byte.Parse(headerComponents[index++]);
            routedMessage.MessageHeader.Flags = (MessageFlags)byte.Parse(headerComponents[index++]);
            routedMessage.MessageHeader.LocationPrefix = _enumerationResolver.NameResolver.GetLocationPrefix(headerComponents[index++]) 
                ?? throw new CMsgDeserializationException($"Could not resolve location prefix '{headerComponents[index - 1]}'");
            routedMessage.MessageHeader.LocationNumber = byte.Parse(headerComponents[index++]);
            routedMessage.MessageHeader.Component = _enumerationResolver.NameResolver.GetComponent(headerComponents[index++])
                ?? throw new CMsgDeserializationException($"Could not resolve component '{headerComponents[index - 1]}'");
            routedMessage.MessageHeader.Instance = byte.Parse(headerComponents[index++]);
            routedMessage.MessageHeader.Interface = _enumerationResolver.NameResolver.GetInterface(headerComponents[index++])
                ?? throw new CMsgDeserializationException($"Could not resolve interface '{headerComponents[index - 1]}'");
            // The class name is resolved relative to the interface set just above, so the
            // interface must be read first.
            routedMessage.MessageHeader.Class = _enumerationResolver.NameResolver.GetClass(routedMessage.MessageHeader.Interface, headerComponents[index++])
                ?? throw new CMsgDeserializationException($"Could not resolve class '{headerComponents[index - 1]}'");
            if (idMessage != null && version == 2)
            {
                idMessage.MessageHeader.ClassInstance = byte.Parse(headerComponents[index++]);
            }
            routedMessage.MessageHeader.MessageType = _enumerationResolver.NameResolver.GetMessageType(headerComponents[index++])
                ?? throw new CMsgDeserializationException($"Could not resolve message type '{headerComponents[index - 1]}'");

            // The body slice starts right after the message type, and the nested deserializer's
            // cursor counts from 0 within this slice.
            routedMessage.TypedMessage = GetMessage(headerComponents.AsMemory().Slice(index));
            // A title is stored whenever a '|' was present, including an empty title when '|' is
            // the first character.
            if (messageTitle != null)
            {
                routedMessage.ServerHeader.AddOrUpdateMetadata(
                    "Message Title",
                    messageTitle
                );
            }
            return routedMessage;
        }

        /// <summary>
        /// A new converter is built per call because it keeps the body slice and cursor as instance
        /// state.
        /// </summary>
        private ESeriesTypedMessage GetMessage(Memory<string> memory)
        {
            var converter = new CMsgESeriesMessageDeserializer(_messageResolver, _enumerationResolver);
            return converter.Deserialize(memory);
        }

        /// <summary>
        /// Reads body pieces depth-first: every value consumes its pieces at _currentIndex and
        /// advances it, so pieces must appear in exactly the order the recursion visits them.
        /// </summary>
        private class CMsgESeriesMessageDeserializer
        {
            private readonly IESeriesMessageResolver _messageResolver;
            private readonly IESeriesEnumerationResolver _enumerationResolver;

            private Memory<string> _pieces;
            /// <summary>
            /// Position of the next unread piece in _pieces; shared by all recursive calls.
            /// </summary>
            private int _currentIndex = 0;

            public CMsgESeriesMessageDeserializer(IESeriesMessageResolver messageResolver, IESeriesEnumerationResolver enumerationResolver)
            {
                _messageResolver = messageResolver;
                _enumerationResolver = enumerationResolver;
            }

            /// <summary>
            /// The root is always a typed message, so the body must begin with a value-type name.
            /// </summary>
            public ESeriesTypedMessage Deserialize(Memory<string> pieces)
            {
                _pieces = pieces;
                var message = new ESeriesTypedMessage();
                // The async method awaits only its own recursive calls, so it runs to completion
                // synchronously and this wait does not block on other work.
                Deserialize(message).GetAwaiter().GetResult();
                return message;
            }

            /// <summary>
            /// Chooses the parsing rule by the runtime type of the message passed in, which the
            /// caller creates beforehand or gets from the message resolver.
            /// </summary>
            private async System.Threading.Tasks.Task Deserialize(ESeriesMessage message)
            {
                switch (message ?? throw new ArgumentNullException(nameof(message)))
                {
                    // An invalid message consumes no pieces and leaves the cursor unchanged.
                    case ESeriesInvalidMessage _:
                        break;

                    case ESeriesBoolean boolean:
                        // Convert.ToBoolean accepts only "True" or "False" in any letter case; "1"
                        // or "0" throws FormatException.
                        boolean.Value = Convert.ToBoolean(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesInt8 int8:
                        int8.Value = sbyte.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesUInt8 uint8:
                        uint8.Value = byte.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesInt16 int16:
                        int16.Value = short.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesUInt16 uint16:
                        uint16.Value = ushort.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesInt32 int32:
                        int32.Value = int.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesUInt32 uint32:
                        uint32.Value = uint.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesInt64 int64:
                        int64.Value = long.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesUInt64 uint64:
                        uint64.Value = ulong.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesFloat32 float32:
                        // float.Parse and double.Parse here use the current culture's number
                        // format, so the decimal separator the text needs depends on the running
                        // system.
                        float32.Value = float.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesFloat64 float64:
                        float64.Value = double.Parse(_pieces.Span[_currentIndex++]);
                        break;

                    case ESeriesString str:
                        // Taken verbatim; since the whole text was split on ':', a string value
                        // can never contain a colon.
                        str.Value = _pieces.Span[_currentIndex++];
                        break;

                    // A map reads a key name, then a value-type name, then the value itself in the
                    // layout of that resolved type.
                    case ESeriesMap map:
                        var mapKey = _enumerationResolver.NameResolver.GetMapKey(_pieces.Span[_currentIndex++]);
                        if (mapKey == null)
                        {
                            throw new CMsgDeserializationException($"Could not resolve map key '{_pieces.Span[_currentIndex - 1]}'");
                        }
                        map.Key = mapKey;

                        var mapMsgType = _enumerationResolver.NameResolver.GetMessageValueType(_pieces.Span[_currentIndex++]);
                        if (mapMsgType == null)
                        {
                            throw new CMsgDeserializationException($"Could not resolve message value type '{_pieces.Span[_currentIndex - 1]}'");
                        }
                        map.Type = mapMsgType;
                        // The value message is created from NumericType only after Type has been
                        // assigned on the line above.
                        map.Message = _messageResolver.Resolve(map.NumericType);
                        await Deserialize(map.Message);
                        break;

                    // Each element is a full typed message with its own type name, so elements of
                    // a dynamic array may differ in type.
                    case ESeriesDynamicArray dynam:
                        var dynLength = ReadElementCount();
                        var dynArray = new ESeriesTypedMessage[dynLength];
                        for (int dynIndex = 0; dynIndex < dynLength; dynIndex++)
                        {
                            var typedMsg = new ESeriesTypedMessage();
                            await Deserialize(typedMsg);
                            dynArray[dynIndex] = typedMsg;
                        }
                        dynam.Value = dynArray as ESeriesTypedMessage[];
                        break;

                    // Layout is frequency, count, one shared element-type name, then the elements
                    // without type names; for example "2.5:3:T:a:b:c" reads three elements of type
                    // T.
                    case ESeriesTimeArray time:
                        time.Frequency = float.Parse(_pieces.Span[_currentIndex++]);
                        var timeLength = ReadElementCount();
                        var timeElementType = _enumerationResolver.NameResolver.GetMessageValueType(_pieces.Span[_currentIndex++]);
                        if (timeElementType == null)
                        {
                            throw new CMsgDeserializationException($"Could not resolve message value type '{_pieces.Span[_currentIndex - 1]}'");
                        }
                        time.ElementType = timeElementType;
                        var timeArray = new ESeriesMessage[timeLength];
                        for (int timeIndex = 0; timeIndex < timeArray.Length; timeIndex++)
                        {
                            timeArray[timeIndex] = _messageResolver.Resolve(time.NumericElementType);
                            await Deserialize(timeArray[timeIndex]);
                        }
                        time.Value = timeArray;
                        break;

                    // Same layout as the time array without the leading frequency.
                    case ESeriesArray array:
                        var arrayLength = ReadElementCount();
                        var arrayElementType = _enumerationResolver.NameResolver.GetMessageValueType(_pieces.Span[_currentIndex++]);
                        if (arrayElementType == null)
                        {
                            throw new CMsgDeserializationException($"Could not resolve message value type '{_pieces.Span[_currentIndex - 1]}'");
                        }
                        array.ElementType = arrayElementType;
                        var arrayArray = new ESeriesMessage[arrayLength];
                        for (int arrayIndex = 0; arrayIndex < arrayArray.Length; arrayIndex++)
                        {
                            arrayArray[arrayIndex] = _messageResolver.Resolve(array.NumericElementType);
                            await Deserialize(arrayArray[arrayIndex]);
                        }
                        array.Value = arrayArray;
                        break;

                    case ESeriesRawData raw:
                        // The declared byte count comes first, then the hex text; "2:0aFF" yields
                        // bytes 0x0A and 0xFF and passes the check. A mismatch throws a plain
                        // Exception, not a CMsgDeserializationException.
                        var rawLength = int.Parse(_pieces.Span[_currentIndex++]);
                        raw.Value = ParseHexNoSeparator(_pieces.Span[_currentIndex++]);
                        if (raw.Length != rawLength)
                        {
                            throw new Exception($"CMSG raw value parsed into array of length {raw.Length}, but was specified to length {rawLength}");
                        }
                        break;

                    // Reads a type name, creates the matching message through the resolver and
                    // recurses into it; nesting depth is bounded only by the input.
                    case ESeriesTypedMessage typed:
                        var type = _enumerationResolver.NameResolver.GetMessageValueType(_pieces.Span[_currentIndex++]);
                        if (type == null)
                        {
                            throw new CMsgDeserializationException($"Could not resolve message value type '{_pieces.Span[_currentIndex - 1]}'");
                        }
                        typed.Type = type;
                        typed.Message = _messageResolver.Resolve(typed.NumericType);
                        await Deserialize(typed.Message);
                        break;

                    default:
                        // Reached for any message type without a case above; no piece is consumed.
                        throw new ArgumentOutOfRangeException();
                }
            }

            /// <summary>
            /// Reads a count and rejects it if it is negative or larger than the pieces remaining
            /// after it. With 5 pieces left, a count of 6 throws; the element-type piece that array
            /// forms read next is still counted as remaining.
            /// </summary>
            private int ReadElementCount()
            {
                var count = int.Parse(_pieces.Span[_currentIndex++]);
                if (count < 0 || count > _pieces.Length - _currentIndex)
                {
                    throw new CMsgDeserializationException($"Element count {count} does not fit the remaining message content");
                }
                return count;
            }

            /// <summary>
            /// Turns each pair of hex characters into one byte, high nybble first; "0aFF" becomes
            /// {0x0A, 0xFF}, and an odd length throws before anything is parsed.
            /// </summary>
            static byte[] ParseHexNoSeparator(string hexString)
            {
                if (hexString.Length % 2 != 0)
                {
                    throw new ArgumentException("Input must have even number of characters");
                }

                var buffer = new byte[hexString.Length / 2];
                for (int i = 0; i < buffer.Length; ++i)
                {
                    int hi = ParseNybble(hexString[2 * i]);
                    int lo = ParseNybble(hexString[2 * i + 1]);
                    buffer[i] = (byte)((hi << 4) | lo);
                }
                return buffer;
            }

            static int ParseNybble(char c)
            {
                // The unsigned cast makes characters below '0' wrap to large values, so one
                // comparison checks both ends of the digit range.
                uint nybble = (uint)(c - '0');
                if (nybble < 10)
                    return (int)nybble;

                // Clearing bit 0x20 folds lowercase letters to uppercase, so 'f' becomes 'F',
                // giving 5 and then 15.
                nybble = (uint)((c & ~0x20) - 'A');
                if (nybble < 6)
                    return (int)nybble + 10;

                throw new ArgumentException("Invalid nybble: " + c);
            }

        }
    }

    /// <summary>
    /// Its Message prefixes the given text with a fixed label; the base constructor gets no
    /// message, so only this override carries the text.
    /// </summary>
    public class CMsgDeserializationException : Exception
    {
        private readonly string _message;

        public override string Message => "Unable to deserialize CMsg : " + _message;

        public CMsgDeserializationException(string message)
        {
            _message = message;
        }

    }
}
