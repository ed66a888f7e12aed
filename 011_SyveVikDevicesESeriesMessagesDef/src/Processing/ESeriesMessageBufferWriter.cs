using System;
using System.Buffers;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.Utility.Pipelines.Framing;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing
{
    /// <summary>
    /// Writes a typed message body with <see cref="ESeriesMessageSerializer"/>.
    /// </summary>
    public class ESeriesMessageBufferWriter : FrameWriter<ESeriesTypedMessage>
    {
        private const int InitialSize = 1024;
        private const int MaximumSize = ushort.MaxValue + 1;

        /// <summary>
        /// Serializes <paramref name="element"/> into the span <paramref name="writer"/> gives and
        /// returns its length, asking for a larger span while it does not fit. The writer is not
        /// advanced: the caller advances it by the returned count, as the routed-message writers do.
        /// </summary>
        public override int WriteFrame(ESeriesTypedMessage element, IBufferWriter<byte> writer)
        {
            for (var size = InitialSize; ; size *= 2)
            {
                var serializer = new ESeriesMessageSerializer();
                try
                {
                    serializer.Serialize(element, writer.GetSpan(size));
                    return serializer.Used;
                }
                catch (ArgumentOutOfRangeException) when (size < MaximumSize)
                {
                    // Too small a span: try again with twice the size.
                }
            }
        }
    }
}
