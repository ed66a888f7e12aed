/*
 * Serializes a routed message into the JSON layout that ESeriesRoutedMessageJsonReader parses:
 * headers as top-level properties, then metadata with a flags array, then content. V2 messages
 * also get classInstance, sequenceNumber and crc. ToJson runs Write over a MemoryStream and
 * decodes the bytes as UTF-8.
 */
using System;
using System.IO;
using System.Text;
using System.Text.Json;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing.Json;

public struct ESeriesRoutedMessageJsonWriter
{
    private readonly Utf8JsonWriter _writer;

    public static string ToJson(IESeriesRoutedMessage message, bool indented = true)
    {
        using var ms = new MemoryStream();
        // With validation on, Utf8JsonWriter throws InvalidOperationException instead of writing
        // structurally invalid JSON.
        var writer = new Utf8JsonWriter(ms, new() { Indented = indented, SkipValidation = false });

        new ESeriesRoutedMessageJsonWriter(writer).Write(message);

        // Write ends with Flush, which is what moves the bytes into ms before ToArray.
        var json = ms.ToArray();
        return Encoding.UTF8.GetString(json);
    }

    public ESeriesRoutedMessageJsonWriter(Utf8JsonWriter writer)
    {
        _writer = writer ?? throw new ArgumentNullException(nameof(Utf8JsonWriter));
    }

    public void Write(IESeriesRoutedMessage message)
    {
        var v2 = message as ESeriesRoutedMessageV2;
        _writer.WriteStartObject();

        var header = message.MessageHeader;
        // A new Guid on each call, so two writes of the same message differ; the reader ignores
        // id.
        _writer.WriteString("id", Guid.NewGuid());
        _writer.WriteString("deviceId", message.ServerHeader.DeviceId);
        _writer.WriteTimestamp("serverTimestamp", message.ServerHeader.ServerTime);
        _writer.WriteTimestamp("deviceTimestamp", (long)message.DeviceTimestamp);

        _writer.WriteStartObject("metadata");
        if (message.ServerHeader.Metadata.Count > 0)
        {
            // Entries are enumerated under DictionaryLock, and the Count check only skips taking
            // the lock when there are none.
            lock (message.ServerHeader.DictionaryLock)
            {
                foreach (var entry in message.ServerHeader.Metadata)
                    _writer.WriteString(entry.Key, entry.Value.ToString());
            }
        }

        var flags = message.MessageHeader.Flags;
        // The direction always comes first: Upstream | Acknowledge gives ["upstream","ack"], and 0
        // gives ["downstream"], which reads back as 0.
        var direction = flags.HasFlag(MessageFlags.Upstream) ? "upstream" : "downstream";
        _writer.WriteStartArray("flags");
        _writer.WriteStringValue(direction);
        if (flags.HasFlag(MessageFlags.Segmented)) _writer.WriteStringValue("segmented");
        if (flags.HasFlag(MessageFlags.Forwarded)) _writer.WriteStringValue("forwarded");
        if (flags.HasFlag(MessageFlags.Acknowledge)) _writer.WriteStringValue("ack");
        _writer.WriteEndArray();

        _writer.WriteEndObject();
        _writer
            .WriteEnum("locationPrefix", message.MessageHeader.LocationPrefix)
            .WriteNumber("locationNumber", (int)message.MessageHeader.LocationNumber);
        _writer
            .WriteEnum("component", message.MessageHeader.Component)
            .WriteNumber("instance", (int)message.MessageHeader.Instance);
        // The interface goes out before the class because the reader resolves class names within
        // the interface it has already read.
        _writer
            .WriteEnum("interface", message.MessageHeader.Interface)
            .WriteEnum("class", message.MessageHeader.Class);

        if (v2 is not null)
            _writer.WriteNumber("classInstance", (int)v2.MessageHeader.ClassInstance);

        _writer.WriteEnum("type", header.MessageType);

        if (v2 is not null)
            _writer.WriteNumber("sequenceNumber", (int)v2.MessageHeader.SequenceNumber);

        _writer.WriteTypedMessage(message.TypedMessage, "content");

        if (v2 is not null)
            _writer.WriteNumber("crc", (int)v2.Crc);
        _writer.WriteEndObject();
        _writer.Flush();
    }
}
