using System;
using SyveVik.Devices.ESeries.Abstractions.Messages.Body;
using SyveVik.Devices.ESeries.Abstractions.Resolver;
using SyveVik.Devices.Utility.Pipelines.Parsing;

namespace SyveVik.Devices.ESeries.Messages.Default.Processing
{
    /// <summary>
    /// Reads a typed message body with <see cref="ESeriesMessageDeserializer"/>.
    /// </summary>
    public class ESeriesMessageBufferReader : IParser<ESeriesTypedMessage>
    {
        private readonly IESeriesMessageResolver _resolver;

        /// <summary>
        /// Creates a reader resolving value types with <paramref name="resolver"/>.
        /// </summary>
        public ESeriesMessageBufferReader(IESeriesMessageResolver resolver)
        {
            _resolver = resolver;
        }

        /// <summary>
        /// Reads one typed message from the start of <paramref name="buffer"/>. A body that does
        /// not fit or does not parse throws (e.g. <c>FrameBufferSizeOutOfRangeException</c>).
        /// </summary>
        public bool TryParse(in ReadOnlySpan<byte> buffer, ref ESeriesTypedMessage element, out int used)
        {
            var deserializer = new ESeriesMessageDeserializer();
            element = deserializer.Deserialize(_resolver, buffer);
            used = deserializer.Used;
            return true;
        }
    }
}
