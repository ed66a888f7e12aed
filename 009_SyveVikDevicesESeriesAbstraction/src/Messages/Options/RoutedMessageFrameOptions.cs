using System.Buffers;
using Microsoft.Extensions.Options;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Pipelines.Framing;
using SyveVik.Devices.Utility.Pipelines.Parsing;

namespace SyveVik.Devices.ESeries.Abstractions.Messages.Options
{
    /// <summary>
    /// Options of a routed-message frame reader.
    /// </summary>
    public class RoutedMessageFrameReaderOptions
    {
        /// <summary>
        /// Resolver of the message value types.
        /// </summary>
        public IESeriesMessageResolver MessageResolver { get; set; }

        /// <summary>
        /// Parser of the typed message body.
        /// </summary>
        public IParser<ESeriesTypedMessage> MessageParser { get; set; }

        /// <summary>
        /// Pool of the buffers segmented messages are put together in.
        /// </summary>
        public MemoryPool<byte> SegmentBufferPool { get; set; } = MemoryPool<byte>.Shared;
    }

    /// <summary>
    /// Options of a routed-message frame writer.
    /// </summary>
    public class RoutedMessageFrameWriterOptions
    {
        /// <summary>
        /// Writer of the typed message body.
        /// </summary>
        public IFrameWriter<ESeriesTypedMessage> MessageFrameWriter { get; set; }

        /// <summary>
        /// Pool of segment buffers.
        /// </summary>
        public MemoryPool<byte> SegmentBufferPool { get; set; } = MemoryPool<byte>.Shared;

        /// <summary>
        /// Largest segment written.
        /// </summary>
        public int SegmentSize { get; set; }
    }

    /// <summary>
    /// Fills <see cref="RoutedMessageFrameReaderOptions"/> from the registered parser and resolver.
    /// </summary>
    public class RoutedMessageFrameReaderOptionsSetup : IConfigureOptions<RoutedMessageFrameReaderOptions>
    {
        private readonly IParser<ESeriesTypedMessage> _parser;
        private readonly IESeriesMessageResolver _resolver;

        /// <summary>
        /// Creates a new instance of <see cref="RoutedMessageFrameReaderOptionsSetup"/>
        /// </summary>
        public RoutedMessageFrameReaderOptionsSetup(IParser<ESeriesTypedMessage> parser, IESeriesMessageResolver resolver)
        {
            _parser = parser;
            _resolver = resolver;
        }

        /// <inheritdoc />
        public void Configure(RoutedMessageFrameReaderOptions options)
        {
            options.MessageParser = _parser;
            options.MessageResolver = _resolver;
        }
    }

    /// <summary>
    /// Fills <see cref="RoutedMessageFrameWriterOptions"/> from the registered body writer.
    /// </summary>
    public class RoutedMessageFrameWriterOptionsSetup : IConfigureOptions<RoutedMessageFrameWriterOptions>
    {
        private readonly IFrameWriter<ESeriesTypedMessage> _writer;

        /// <summary>
        /// Creates a new instance of <see cref="RoutedMessageFrameWriterOptionsSetup"/>
        /// </summary>
        public RoutedMessageFrameWriterOptionsSetup(IFrameWriter<ESeriesTypedMessage> writer)
        {
            _writer = writer;
        }

        /// <inheritdoc />
        public void Configure(RoutedMessageFrameWriterOptions options)
        {
            options.MessageFrameWriter = _writer;
        }
    }
}
