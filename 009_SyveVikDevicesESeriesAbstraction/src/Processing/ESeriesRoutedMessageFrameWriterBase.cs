/*
 * Base class for frame writers of routed messages. It stores the writer options, given either
 * wrapped in IOptions or directly, and exposes them through Options; it contains no writing logic
 * itself.
 */
using SyveVik.Devices.ESeries.Abstractions.Messages;
using SyveVik.Devices.ESeries.Abstractions.Messages.Options;
using SyveVik.Devices.Utility.Pipelines.Framing;
using Microsoft.Extensions.Options;

namespace SyveVik.Devices.ESeries.Abstractions.Processing
{
    public abstract class ESeriesRoutedMessageFrameWriterBase : FrameWriter<IESeriesRoutedMessage>
    {
        protected readonly RoutedMessageFrameWriterOptions _options;

        /// <summary>
        /// Reads IOptions.Value once here and keeps that object for the writer's lifetime.
        /// </summary>
        protected ESeriesRoutedMessageFrameWriterBase(IOptions<RoutedMessageFrameWriterOptions> frameWriterOptions) : this(frameWriterOptions.Value)
        {
        }

        protected ESeriesRoutedMessageFrameWriterBase(RoutedMessageFrameWriterOptions options)
        {
            _options = options;
        }

        public RoutedMessageFrameWriterOptions Options => _options;
    }
}
