/*
 * Builds, writes and reads routed message frames in version 1 or version 2 framing for tests.
 * Command sets the process-wide message version, creates a message, fills its header and attaches
 * a body built with Map and MapArray. Write encodes the message with the matching writer into a
 * byte array, and Read decodes a frame back into a message. Read creates its target message from
 * the same factory, so it takes whatever version the last Command or SetVersion left set.
 */
using System;
using System.Buffers;
using System.Linq;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Abstractions.Resolver.Manual;
using SyveVik.Devices.ESeries.Enumerations.Default;
using SyveVik.Devices.ESeries.Enumerations.Default.Factories;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing;
using SyveVik.Devices.ESeries.Messages.Default.Values;
using SyveVik.Devices.ESeries.Messaging.Processing;
using SyveVik.Devices.Utility.Enumerations;
using SyveVik.Devices.Utility.Pipelines.Framing;

[assembly: CollectionBehavior(DisableTestParallelization = true)] // the routed-message factory's version is process-wide

namespace ESeries.Tests
{
    /// <summary>
    /// Writes and reads frames the way the app does (ESeriesParserFactory, ESeriesNfcDevice).
    /// </summary>
    internal static class Frames
    {
        /// <summary>
        /// One resolver built with the default registrations serves as both the reader's parser
        /// resolver and its message resolver.
        /// </summary>
        public static readonly IESeriesMessageResolver Resolver = new ESeriesMessageResolverBuilder().AddDefaults().Build();
        public static readonly ESeriesEnumerationResolver Enums = new ESeriesEnumerationResolver();

        public static IFrameWriter<IESeriesRoutedMessage> Writer(int version)
        {
            var options = new RoutedMessageFrameWriterOptions { MessageFrameWriter = new ESeriesMessageBufferWriter(), SegmentSize = 2048 };
            // Any version other than 2 gets version 1 framing.
            return version == 2 ? new ESeriesRoutedMessageWriterV2(options) : new ESeriesRoutedMessageWriterV1(options);
        }

        public static IFrameReader<IESeriesRoutedMessage> Reader(int version)
        {
            var options = new RoutedMessageFrameReaderOptions { MessageParser = new ESeriesMessageBufferReader(Resolver), MessageResolver = Resolver };
            return version == 2 ? new ESeriesRoutedMessageReaderV2(options) : new ESeriesRoutedMessageReaderV1(options);
        }

        public static byte[] Write(IESeriesRoutedMessage message, int version)
        {
            var buffer = new ArrayBufferWriter<byte>();
            Writer(version).WriteFrame(message, buffer);
            // ArrayBufferWriter grows as needed; only the part actually written is copied out.
            return buffer.WrittenSpan.ToArray();
        }

        public static IESeriesRoutedMessage Read(IFrameReader<IESeriesRoutedMessage> reader, byte[] frame, out Exception ex)
        {
            var message = ESeriesRoutedMessageFactory.Create();
            // ReadFrame fills the message passed by ref; when it returns false this method gives
            // null and ex holds the reason, if there is one.
            return reader.ReadFrame(new ReadOnlySequence<byte>(frame), out _, out _, ref message, out ex) ? message : null;
        }

        /// <summary>
        /// A command to the GNSS manager of hatch 3 on top, carrying a map array.
        /// </summary>
        public static IESeriesRoutedMessage Command(int version, ESeriesTypedMessage body)
        {
            // The version is set before Create so the new message follows it, and it stays set for
            // every later Create, including the one in Read.
            ESeriesRoutedMessageFactory.SetVersion(version);
            var message = ESeriesRoutedMessageFactory.Create();
            var header = message.MessageHeader;
            header.MessageType = MessageType.Command;
            header.Interface = Interface.Middleware;
            header.Class = Class.Middleware.GnssManager;
            header.LocationPrefix = Location.Top;
            header.LocationNumber = 3;
            header.Component = Component.Hatch;
            header.Instance = 254;
            message.DeviceTimestamp = 1_700_000_000_123;
            message.TypedMessage = body;
            return message;
        }

        /// <summary>
        /// The value keeps its own type tag inside the map entry, and the entry as a whole is
        /// tagged Map.
        /// </summary>
        public static ESeriesTypedMessage Map(MessageMapKey key, Enumeration valueType, ESeriesMessage value) =>
            new ESeriesTypedMessage(MessageValueType.Map, new ESeriesMap(key, new ESeriesTypedMessage(valueType, value)));

        /// <summary>
        /// The array declares Map as its element type once, so only each element's inner message is
        /// kept and its own Map tag is dropped.
        /// </summary>
        public static ESeriesTypedMessage MapArray(params ESeriesTypedMessage[] maps) =>
            new ESeriesTypedMessage(MessageValueType.Array, new ESeriesArray(MessageValueType.Map, maps.Select(m => m.Message).ToArray()));
    }
}
