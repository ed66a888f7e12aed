using System;
using System.Buffers;
using System.Text;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Enumerations;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.Utility.Pipelines.Util;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json;

/// <summary>
/// Builds a routed message from UTF-8 JSON. Top-level properties fill the headers. A property
/// nested deeper becomes the typed content, and only the last such property is kept because each
/// one replaces _rootMessage.
/// </summary>
public class ESeriesRoutedMessageJsonReader
{
    private IESeriesRoutedMessage _message;

    private readonly IESeriesEnumerationResolver _enumResolver;
    private readonly IESeriesMessageResolver _messageResolver;

    private ESeriesTypedMessage _rootMessage;
    private ESeriesMessage _current;

    public ESeriesRoutedMessageJsonReader(IESeriesEnumerationResolver enumResolver, IESeriesMessageResolver messageResolver)
    {
        _enumResolver = enumResolver;
        _messageResolver = messageResolver;
    }

    public bool TryRead(ReadOnlySpan<byte> jsonData, out IESeriesRoutedMessage message)
    {
        message = default;
        return false;
    }

    /// <summary>
    /// Walks every token but acts only on property names. Depth 1 means a property of the outermost
    /// object, and anything deeper is treated as content.
    /// </summary>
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
                        if (depth == 1)
                        {
                            HandleRootProperty(ref reader, propertyName);
                            break;
                        }
                        HandleRootMessage(ref reader, propertyName);
                        break;
                    }
                default: continue;
            }
        }
        // When the document has no nested property, the content falls back to
        // ESeriesTypedMessage.Default rather than null.
        _message.TypedMessage = _rootMessage ?? ESeriesTypedMessage.Default;
    }

    private void HandleRootProperty(ref Utf8JsonReader reader, string propertyName)
    {
        // Moves from the property name onto its value. For an object or array value, only the
        // opening token is consumed here and the rest is left to the caller's loop.
        reader.Read();
        switch (propertyName)
        {
            case "DeviceId":
                _message.ServerHeader.DeviceId = reader.GetString();
                break;
            case "Timestamp":
                _message.ServerHeader.ServerTime = reader.GetDateTimeOffset();
                break;
            case "DeviceTimestamp":
                _message.DeviceTimestamp = reader.GetUInt64();
                break;
            case "Type":
                _message.MessageHeader.MessageType = _enumResolver.NameResolver.GetMessageType(reader.GetString());
                break;
            // These names are recognized, but their values are dropped.
            case "DeviceIdentifier":
                break;
            case "ClassIdentifier":
                break;
            case "Payload":
                break;
        }
    }

    /// <summary>
    /// Maps one nested property to a typed map entry. The property name resolves to the map key.
    /// Each scalar value read afterwards overwrites root.Message and root.Type, so the last value
    /// before the closing brace wins.
    /// </summary>
    private void HandleRootMessage(ref Utf8JsonReader reader, string propertyName)
    {
        ESeriesMap root = _current = new()
        {
            Key = _enumResolver.NameResolver.GetMapKey(propertyName),
        };
        _rootMessage = _messageResolver.TypeMessage(root);
        _rootMessage.Type = _enumResolver.NumeralResolver.GetMessageValueType(_rootMessage.NumericType);

        // Depth of the property name. It tells the end of the enclosing object apart from the ends
        // of objects nested inside the value.
        var localDepth = reader.CurrentDepth;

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
                    // A closing brace deeper than the property belongs to a nested object and is
                    // skipped. Any other closing brace ends this entry.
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
                    // When the reader spans several buffer segments, ValueSpan is empty and the
                    // token is held in ValueSequence instead.
                    var byteSpan = ReadOnlySpan<byte>.Empty;
                    if (reader.HasValueSequence)
                        byteSpan = reader.ValueSequence.ToSpan();
                    else
                        byteSpan = reader.ValueSpan;

                    var hasChars = false;
                    for (var i = 0; i < byteSpan.Length; i++)
                    {
                        if (!char.IsLetter((char)byteSpan[i]))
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
                        // fall through to Single, e.g. 3000000000 or 1.5. If neither read
                        // succeeds, subMsg stays default.
                        if (reader.TryGetInt32(out var vi32))
                        {
                            if (vi32 > 0)
                                subMsg = _messageResolver.TypeMessage(new ESeriesUInt32((uint)vi32));
                            else
                                subMsg = _messageResolver.TypeMessage(new ESeriesInt32(vi32));
                        }
                        else if (reader.TryGetSingle(out var vf32))
                        {
                            subMsg = _messageResolver.TypeMessage(new ESeriesFloat32(vf32));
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

            // Tokens that yield no value, such as structure tokens, names and comments, leave the
            // entry unchanged.
            if (subMsg != default)
            {
                root.Message = subMsg.Message;
                root.Type = _enumResolver.NumeralResolver.GetMessageValueType(subMsg.NumericType);
            }
        }
    }

    /// <summary>
    /// Picks the value type from the postfix and converts the parsed decimal to it. Convert throws
    /// OverflowException when the value does not fit, e.g. 300 for a one-byte type. An unknown
    /// postfix returns false with a default message.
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
    /// Order matters here. The first postfix that the value ends with, and that leaves a parsable
    /// prefix, is the one used.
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

    private bool IsNumericString(in ReadOnlySpan<char> vspan, out string pf, out decimal d)
    {
        d = default!;
        pf = null;
        // A postfix whose prefix fails to parse does not end the search; the next matching postfix
        // is tried.
        for (var i = 0; i < _postFixes.Length; i++)
        {
            if (!vspan.EndsWith(_postFixes[i].AsSpan()))
                continue;

            pf = _postFixes[i];
            var end = pf.Length;
            if (!decimal.TryParse(vspan.Slice(0, pf.Length - end).ToString(), out d))
                continue;

            return true;
        }

        return false;
    }
}
