/*
 * Base class for frame readers that decode routed messages. It takes reader options either wrapped
 * in IOptions or directly, and by default exposes the message resolver from those options.
 * Subclasses supply the schema version and one parser for each message section: message header,
 * segmentation header, timestamp, typed message and CRC.
 */
using System;
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Headers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Abstractions.Processing
{
    public abstract class ESeriesRoutedMessageFrameReaderBase : FrameReader<IESeriesRoutedMessage>
    {
        protected readonly RoutedMessageFrameReaderOptions _options;

        protected ESeriesRoutedMessageFrameReaderBase(IOptions<RoutedMessageFrameReaderOptions> frameReaderOptions) : this(frameReaderOptions.Value)
        {
        }

        protected ESeriesRoutedMessageFrameReaderBase(RoutedMessageFrameReaderOptions options)
        {
            _options = options;
        }

        /// <summary>
        /// Virtual so a subclass can supply a resolver other than the one in the options.
        /// </summary>
        public virtual IESeriesMessageResolver Resolver => _options.MessageResolver;

        public abstract byte SchemaVersion { get; }

        /// <summary>
        /// All parsers share one shape: a span in, a bool result, and the consumed byte count and
        /// an exception out. Those taking the message by ref may fill it in or replace it.
        /// </summary>
        public abstract bool ParseMessageHeader(in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex);

        public abstract bool ParseSegmentationHeader(in ReadOnlySpan<byte> buffer, out ESeriesSegmentationHeader segmentationHeader, out int used, out Exception ex);

        public abstract bool ParseTimestamp(in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex);
        
        public abstract bool ParseTypedMessage(in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex);

        public abstract bool ParseCrc(in ReadOnlySpan<byte> buffer, ref IESeriesRoutedMessage message, out int used, out Exception ex);
    }
}
