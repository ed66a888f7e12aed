/*
 * Parses UTF-8 JSON into a new routed message from ESeriesRoutedMessageFactory in one forward pass
 * of Utf8JsonReader. TryRead resets the per-read fields, then ReadInternal sends each top-level
 * property name to HandleRootProperty, which fills the server and message headers. It sends each
 * deeper name to HandleRootMessage, which builds the content as an ESeriesMap keyed by that name.
 * Names and ids become enumerations through the enumeration resolver, and values become typed
 * messages through the message resolver. Any exception during the pass turns into a false result.
 */
using System;
using System.Buffers;
using System.Globalization;
using System.Text;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Enumerations;
using SyveVik.Devices.Utility.Pipelines.Util;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json;

/// <summary>
/// Builds a routed message from the UTF-8 JSON that <see cref="ESeriesRoutedMessageJsonWriter"/>
/// writes. Top-level properties fill the headers. A property nested deeper (in "content") becomes
/// the typed content, and only the last such property is kept because each one replaces
/// _rootMessage.
/// </summary>
public class ESeriesRoutedMessageJsonReader
{
    /// <summary>
    /// The message being filled, replaced at the start of each TryRead and handed out only on
    /// success.
    /// </summary>
    private IESeriesRoutedMessage _message;

    private readonly IESeriesEnumerationResolver _enumResolver;
    private readonly IESeriesMessageResolver _messageResolver;

    /// <summary>
    /// Content built by HandleRootMessage; a message whose JSON has no deeper property ends up with
    /// ESeriesTypedMessage.Default instead.
    /// </summary>
    private ESeriesTypedMessage _rootMessage;
    private ESeriesMessage _current;

    public ESeriesRoutedMessageJsonReader(IESeriesEnumerationResolver enumResolver, IESeriesMessageResolver messageResolver)
    {
        _enumResolver = enumResolver;
        _messageResolver = messageResolver;
    }

    /// <summary>
    /// Reads one message, of the version the routed-message factory creates; false when the JSON
    /// does not parse.
    /// </summary>
    public bool TryRead(ReadOnlySpan<byte> jsonData, out IESeriesRoutedMessage message)
    {
        message = default;
        // The state lives in instance fields, so each call starts from a new message and drops
        // content left over from the previous call.
        _message = ESeriesRoutedMessageFactory.Create();
        _rootMessage = null;

        // Malformed JSON, a number where a string is expected, and an overflowing conversion all
        // end here as false, with message left default.
        try
        {
            var reader = new Utf8JsonReader(jsonData);
            ReadInternal(ref reader);
        }
        catch (Exception)
        {
            return false;
        }

        message = _message;
        return true;
    }

    private void ReadInternal(ref Utf8JsonReader reader)
    {
        while (reader.Read())
        {
            var depth = reader.CurrentDepth;
            switch (reader.TokenType)
            {
                case JsonTokenType.PropertyName:
                    {
                        var propertyName = reader.GetString();
                        // Names of the outer object sit at depth 1, and every deeper name belongs
                        // to content.
                        if (depth == 1)
                        {
                            HandleRootProperty(ref reader, propertyName);
                            break;
                        }
                        // Names inside "content" arrive here, and so would names inside any other
                        // object-valued top-level property that HandleRootProperty does not read
                        // whole.
                        HandleRootMessage(ref reader, propertyName);
                        break;
                    }
                default: continue;
            }
        }
        _message.TypedMessage = _rootMessage ?? ESeriesTypedMessage.Default;
    }

    private void HandleRootProperty(ref Utf8JsonReader reader, string propertyName)
    {
        // Moves from the property name onto its value. The timestamp and metadata objects are read
        // whole here; for "content" only the opening token is consumed and the rest is left to the
        // caller's loop.
        reader.Read();
        var header = _message.MessageHeader;
        // For messages other than V2 this is null, so the classInstance, sequenceNumber and crc
        // cases match nothing and their values are skipped.
        var v2 = _message as ESeriesRoutedMessageV2;
        var names = _enumResolver.NameResolver;
        var numerals = _enumResolver.NumeralResolver;
        switch (propertyName)
        {
            // An unlisted property, such as the writer's "id", matches no case; its primitive
            // value has already been consumed by the Read above.
            case "deviceId":
                _message.ServerHeader.DeviceId = reader.GetString();
                break;
            case "serverTimestamp":
                _message.ServerHeader.ServerTime = DateTimeOffset.FromUnixTimeMilliseconds(ReadUtcMs(ref reader));
                break;
            case "deviceTimestamp":
                _message.DeviceTimestamp = (ulong)ReadUtcMs(ref reader);
                break;
            case "metadata":
                ReadMetadata(ref reader);
                break;
            case "locationPrefix":
                header.LocationPrefix = ReadEnum(ref reader, names.GetLocationPrefix, numerals.GetLocationPrefix);
                break;
            case "locationNumber":
                header.LocationNumber = reader.GetByte();
                break;
            case "component":
                header.Component = ReadEnum(ref reader, names.GetComponent, numerals.GetComponent);
                break;
            case "instance":
                header.Instance = reader.GetByte();
                break;
            case "interface":
                header.Interface = ReadEnum(ref reader, names.GetInterface, numerals.GetInterface);
                break;
            case "class":
                // The class is resolved within header.Interface, so "interface" must come before
                // "class" in the JSON, as the writer emits them. An id the numeral resolver cannot
                // map becomes UnknownName.FromValue(id).
                header.Class = ReadEnum(ref reader, n => names.GetClass(header.Interface, n), id => numerals.GetClass(header.Interface, id) ?? UnknownName.FromValue(id));
                break;
            case "classInstance" when v2 is not null:
                v2.MessageHeader.ClassInstance = reader.GetByte();
                break;
            case "type":
                header.MessageType = ReadEnum(ref reader, names.GetMessageType, numerals.GetMessageType);
                break;
            case "sequenceNumber" when v2 is not null:
                v2.MessageHeader.SequenceNumber = reader.GetByte();
                break;
            case "crc" when v2 is not null:
                v2.Crc = reader.GetUInt16();
                break;
        }
    }

    /// <summary>
    /// An enumeration written by name, or by id when it had no name.
    /// </summary>
    private static Enumeration ReadEnum(ref Utf8JsonReader reader, Func<string, Enumeration> byName, Func<int, Enumeration> byId) =>
        reader.TokenType == JsonTokenType.String ? byName(reader.GetString()) : byId(reader.GetInt32());

    /// <summary>
    /// Reads a timestamp object ({"utcMs": …, "iso8601": …}) up to its end and gives utcMs.
    /// </summary>
    private static long ReadUtcMs(ref Utf8JsonReader reader)
    {
        // A missing utcMs leaves 0, the Unix epoch. The loop stops at the object's EndObject, so
        // the caller resumes after the whole timestamp, and iso8601 is ignored.
        long utcMs = 0;
        while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
        {
            var name = reader.GetString();
            reader.Read();
            if (name == "utcMs")
                utcMs = reader.GetInt64();
        }

        return utcMs;
    }

    /// <summary>
    /// Reads the metadata object up to its end: its entries come back as text, its "flags" array
    /// as the header flags.
    /// </summary>
    private void ReadMetadata(ref Utf8JsonReader reader)
    {
        while (reader.Read() && reader.TokenType == JsonTokenType.PropertyName)
        {
            var name = reader.GetString();
            reader.Read();
            // The array replaces the header flags wholesale, and "downstream" or unknown strings
            // add nothing: ["upstream","ack"] gives Upstream | Acknowledge, and ["downstream"]
            // gives 0.
            if (name == "flags" && reader.TokenType == JsonTokenType.StartArray)
            {
                MessageFlags flags = 0;
                while (reader.Read() && reader.TokenType == JsonTokenType.String)
                {
                    flags |= reader.GetString() switch
                    {
                        "upstream" => MessageFlags.Upstream,
                        "segmented" => MessageFlags.Segmented,
                        "forwarded" => MessageFlags.Forwarded,
                        "ack" => MessageFlags.Acknowledge,
                        _ => 0,
                    };
                }

                _message.MessageHeader.Flags = flags;
            }
            else
            {
                // Other entries must be strings; a number here makes GetString throw and the whole
                // read fail.
                _message.ServerHeader.AddOrUpdateMetadata(name, reader.GetString());
            }
        }
    }

    private void HandleRootMessage(ref Utf8JsonReader reader, string propertyName)
    {
        // The property name becomes the map key. The value tokens that follow change only
        // root.Message and root.Type, never the key.
        var root = new ESeriesMap
        {
            Key = _enumResolver.NameResolver.GetMapKey(propertyName),
        };
        _current = root;
        _rootMessage = _messageResolver.TypeMessage(root);
        _rootMessage.Type = _enumResolver.NumeralResolver.GetMessageValueType(_rootMessage.NumericType);

        // This is the depth of the key's name, so an EndObject at this depth or shallower ends the
        // value.
        var localDepth = reader.CurrentDepth;

        // Array elements and nested values each replace the previous one, so [1,2,3] leaves 3.
        while (reader.Read())
        {
            ESeriesTypedMessage subMsg = default;
            switch (reader.TokenType)
            {
                case JsonTokenType.None:
                    break;
                case JsonTokenType.StartObject:
                    break;
                case JsonTokenType.EndObject:
                    // A nested object closes at the key's depth: {"a":{"x":1}} ends here with 1
                    // under key a. A primitive value runs on until "content" closes at depth 1, so
                    // {"a":1,"b":true} yields key a holding true.
                    if (reader.CurrentDepth > localDepth)
                        continue;
                    return;
                case JsonTokenType.StartArray:
                    break;
                case JsonTokenType.EndArray:
                    break;
                case JsonTokenType.PropertyName:
                    break;
                case JsonTokenType.Comment:
                    break;

                case JsonTokenType.String:
                    var text = reader.GetString();
                    var valueSpan = text.AsSpan();
                    // A string ending in a type suffix whose remainder parses as a decimal becomes
                    // a sized number, so "12us" gives an ESeriesUInt16 of 12. "yes" ends in s, but
                    // "ye" does not parse, so it stays text.
                    if (IsNumericString(valueSpan, out var postfix, out var parsed))
                    {
                        TryCreateFromTypedString(postfix, parsed, out subMsg);
                    }
                    else
                    {
                        subMsg = _messageResolver.TypeMessage(new ESeriesString(valueSpan.ToString()));
                    }
                    break;

                case JsonTokenType.Number:
                    var byteSpan = ReadOnlySpan<byte>.Empty;
                    if (reader.HasValueSequence)
                        byteSpan = reader.ValueSequence.ToSpan();
                    else
                        byteSpan = reader.ValueSpan;

                    // The e or E of an exponent, as in 1E-05, belongs to the number.
                    var hasChars = false;
                    for (var i = 0; i < byteSpan.Length; i++)
                    {
                        if (!char.IsLetter((char)byteSpan[i]) || byteSpan[i] == 'e' || byteSpan[i] == 'E')
                            continue;
                        hasChars = true;
                        break;
                    }

                    if (hasChars)
                    {
                        var base64 = reader.GetBytesFromBase64();
                        subMsg = _messageResolver.TypeMessage(new ESeriesRawData(base64));
                    }
                    else
                    {
                        // Positive integers become unsigned, while zero and negatives stay signed.
                        // Integers outside Int32 range, or numbers with a fraction or exponent,
                        // fall through to Single, e.g. 3000000000 or 1.5, and those beyond
                        // Single's range to Double, e.g. 1E+300.
                        if (reader.TryGetInt32(out var vi32))
                        {
                            if (vi32 > 0)
                                subMsg = _messageResolver.TypeMessage(new ESeriesUInt32((uint)vi32));
                            else
                                subMsg = _messageResolver.TypeMessage(new ESeriesInt32(vi32));
                        }
                        else if (reader.TryGetSingle(out var vf32) && float.IsFinite(vf32))
                        {
                            // Single keeps 24 mantissa bits, so 3000000001 is stored as
                            // 3000000000.
                            subMsg = _messageResolver.TypeMessage(new ESeriesFloat32(vf32));
                        }
                        else if (reader.TryGetDouble(out var vf64))
                        {
                            subMsg = _messageResolver.TypeMessage(new ESeriesFloat64(vf64));
                        }
                    }
                    break;

                case JsonTokenType.True:
                    subMsg = _messageResolver.TypeMessage(new ESeriesBoolean(true));
                    break;
                case JsonTokenType.False:
                    subMsg = _messageResolver.TypeMessage(new ESeriesBoolean(false));
                    break;
                case JsonTokenType.Null:
                    subMsg = ESeriesTypedMessage.Default;
                    break;

                default:
                    throw new ArgumentOutOfRangeException();
            }

            // Structure tokens and property names leave subMsg default, and so the map keeps its
            // current value.
            if (subMsg != default)
            {
                root.Message = subMsg.Message;
                root.Type = _enumResolver.NumeralResolver.GetMessageValueType(subMsg.NumericType);
            }
        }
    }

    /// <summary>
    /// Maps the suffix found by IsNumericString to its numeric type. Convert rounds a fraction to
    /// the nearest integer with halves going to even, so "2.5i" gives 2 and "3.5i" gives 4. It
    /// throws OverflowException on a value the type cannot hold, such as "300b".
    /// </summary>
    private bool TryCreateFromTypedString(string postfix, decimal d, out ESeriesTypedMessage typedMessage)
    {
        typedMessage = default;

        switch (postfix)
        {
            case "b":
                typedMessage = _messageResolver.CreateTyped<ESeriesInt8>(e => e.Value = Convert.ToSByte(d));
                break;
            case "sb":
                typedMessage = _messageResolver.CreateTyped<ESeriesUInt8>(e => e.Value = Convert.ToByte(d));
                break;
            case "s":
                typedMessage = _messageResolver.CreateTyped<ESeriesInt16>(e => e.Value = Convert.ToInt16(d));
                break;
            case "us":
                typedMessage = _messageResolver.CreateTyped<ESeriesUInt16>(e => e.Value = Convert.ToUInt16(d));
                break;
            case "i":
                typedMessage = _messageResolver.CreateTyped<ESeriesInt32>(e => e.Value = Convert.ToInt32(d));
                break;
            case "ui":
                typedMessage = _messageResolver.CreateTyped<ESeriesUInt32>(e => e.Value = Convert.ToUInt32(d));
                break;
            case "l":
                typedMessage = _messageResolver.CreateTyped<ESeriesInt64>(e => e.Value = Convert.ToInt64(d));
                break;
            case "ul":
                typedMessage = _messageResolver.CreateTyped<ESeriesUInt64>(e => e.Value = Convert.ToUInt64(d));
                break;
            case "f":
                typedMessage = _messageResolver.CreateTyped<ESeriesFloat32>(e => e.Value = Convert.ToSingle(d));
                break;
            case "d":
                typedMessage = _messageResolver.CreateTyped<ESeriesFloat64>(e => e.Value = Convert.ToDouble(d));
                break;
        }

        return typedMessage != default;
    }

    /// <summary>
    /// Suffixes are tried in this order. A short suffix that ends a longer one matches first, but
    /// the remainder then keeps a letter and fails to parse, so the search moves on: "5sb" tries
    /// "5s", fails, then takes "sb" with 5.
    /// </summary>
    private static readonly string[] _postFixes = new string[]
    {
        "b",
        "sb",
        "s",
        "us",
        "i",
        "ui",
        "l",
        "ul",
        "f",
        "d",
    };

    /// <summary>
    /// NumberStyles.Number allows a sign, a decimal point, thousands separators and surrounding
    /// spaces, but no exponent. So "1,000i" gives 1000, while "1e3d", an empty string and a bare
    /// "b" stay text.
    /// </summary>
    private bool IsNumericString(in ReadOnlySpan<char> vspan, out string pf, out decimal d)
    {
        d = default!;
        pf = null;
        for (var i = 0; i < _postFixes.Length; i++)
        {
            if (!vspan.EndsWith(_postFixes[i].AsSpan()))
                continue;

            pf = _postFixes[i];
            var end = pf.Length;
            if (!decimal.TryParse(vspan.Slice(0, vspan.Length - end).ToString(), NumberStyles.Number, CultureInfo.InvariantCulture, out d))
                continue;

            return true;
        }

        return false;
    }
}
