/*
 * Builds the framing objects that turn routed E-series messages into NFC byte frames and back,
 * choosing V1 or V2 framing from the static Version. Version and the single MessageResolver are
 * process-wide shared state, so SetVersion must run before CreateMessageWriter or
 * CreateMessageReader for a new version to take effect. Each writer gets a fresh message buffer
 * writer and rents 2048-byte segments from the shared memory pool. Each reader gets a fresh buffer
 * reader bound to the same resolver it also receives in its options.
 */
using Pelvario.DeviceInstaller.Services.AppSettingsConfig;
using SyveVik.Devices.ESeries.Abstractions.IO.Requests.Encoding;
using SyveVik.Devices.ESeries.Abstractions.IO.Requests.Encoding.Models;
using SyveVik.Devices.ESeries.Abstractions.IO.Responses.Decoding;
using SyveVik.Devices.ESeries.Abstractions.IO.Responses.Decoding.Models;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.NFC;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.ESeries.Enumerations.Default.Factories;
using SyveVik.Devices.ESeries.IO.NFC.Tag.ESeries.Abstractions.NFC;
using SyveVik.Devices.ESeries.Messages.Default.Extensions;
using SyveVik.Devices.ESeries.Messages.Default.Processing;
using SyveVik.Devices.ESeries.Messaging.Processing;
using SyveVik.Devices.Utility.Abstractions.Collections;
using SyveVik.Devices.Utility.Pipelines.Framing;
using SyveVik.Devices.Utility.Pipelines.Parsing;
using System.Buffers;


namespace Pelvario.DeviceInstaller.Services.NFC
{
    public static class ESeriesParserFactory
    {
        #region Device NFC Protocol Version
        /// <summary>
        /// Read on every Create call rather than cached. Assigning it directly changes only which
        /// reader and writer are built, while SetVersion also switches the routed-message factory.
        /// </summary>
        public static int Version { get; set; } = 1;
        #endregion

        #region ESeries Message Resolver Config
        /// <summary>
        /// Length in bytes of each segment the writers rent; the reader options here set no segment
        /// size.
        /// </summary>
        private const int segmentBufferSize = 2048;
        /// <summary>
        /// Built once, on first use of the class, with the default message registrations. Every
        /// reader shares it, both as its parser's resolver and in its options.
        /// </summary>
        public static IESeriesMessageResolver MessageResolver { get; } =
               new SyveVik.Devices.ESeries.Abstractions.Resolver.Manual.ESeriesMessageResolverBuilder()
               .AddDefaults().Build();
        #endregion

        #region Message Writer
        public static IFrameWriter<IESeriesRoutedMessage> CreateMessageWriter()
        {
            // Only 1 and 2 are recognised, and the options are identical in every case, so only
            // the writer class differs.
            switch (Version)
            {
                case 1:
                    return new ESeriesRoutedMessageWriterV1(new RoutedMessageFrameWriterOptions
                    {
                        MessageFrameWriter = new ESeriesMessageBufferWriter(),
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                        SegmentSize = segmentBufferSize,
                    });

                case 2:
                    return new ESeriesRoutedMessageWriterV2(new RoutedMessageFrameWriterOptions
                    {
                        MessageFrameWriter = new ESeriesMessageBufferWriter(),
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                        SegmentSize = segmentBufferSize,
                    });

                // Any other value, such as 0 or 3, falls back to V1 framing instead of throwing.
                default:
                    return new ESeriesRoutedMessageWriterV1(new RoutedMessageFrameWriterOptions
                    {
                        MessageFrameWriter = new ESeriesMessageBufferWriter(),
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                        SegmentSize = segmentBufferSize,
                    });
            }
        } 
        #endregion

        #region Message Reader
        public static IFrameReader<IESeriesRoutedMessage> CreateMessageReader()
        {
            // Mirrors the writer switch, so a reader and a writer created under the same Version
            // use matching framing.
            switch (Version)
            {
                case 1:
                    return new ESeriesRoutedMessageReaderV1(new RoutedMessageFrameReaderOptions
                    {
                        MessageParser = new ESeriesMessageBufferReader(MessageResolver),
                        MessageResolver = MessageResolver,
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                    });

                case 2:
                    return new ESeriesRoutedMessageReaderV2(new RoutedMessageFrameReaderOptions
                    {
                        MessageParser = new ESeriesMessageBufferReader(MessageResolver),
                        MessageResolver = MessageResolver,
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                    });

                default:
                    return new ESeriesRoutedMessageReaderV1(new RoutedMessageFrameReaderOptions
                    {
                        MessageParser = new ESeriesMessageBufferReader(MessageResolver),
                        MessageResolver = MessageResolver,
                        SegmentBufferPool = MemoryPool<byte>.Shared,
                    });
            }
        }
        #endregion

        /// <summary>
        /// Sets the messaging version of the unit about to be connected, e.g.
        /// SetVersion(UnitInfo.Models.GetMessagingVersion(model)), before its IESeriesNfcDevice is
        /// made. It only affects readers and writers created afterwards; existing ones keep the
        /// framing they were built with. The routed-message factory is switched with it (2 = V2,
        /// anything else V1, as the writer and reader fall back), so jobs build messages of the
        /// version the writer expects.
        /// </summary>
        public static void SetVersion(int version)
        {
            Version = version;
            // With SetVersion(3), Version stays 3, so the Create calls take their default V1
            // branch, and the factory is given 1, so both sides still agree on V1.
            ESeriesRoutedMessageFactory.SetVersion(version == 2 ? 2 : 1);
        }
    }
}
