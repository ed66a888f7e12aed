using System;
using System.Buffers;
using SyveVik.Devices.Utility.Pipelines.Parsing;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    /// <summary>
    /// Consumed must not lie past examined, as PipeReader.AdvanceTo requires. Returning false with
    /// consumed at the start keeps a partial frame for the next read. Element persists between
    /// calls, so reset it after a successful parse when state should not carry over.
    /// </summary>
    public interface IFrameReader<T>
    {
        /// <summary>
        /// Method used by <see cref="FramingPipeReader{T}"/>  to unpack frames from arbitrary length bytes
        /// which are deemed sufficient mechanism to isolate start, end, and full packet.
        ///
        /// If parsing successful, return true. Return false if more bytes need to be read before
        /// a successful parse attempt.  Before returning false, set appropriate bytes to examined and consumed.
        ///
        /// Exceptions reported to exception thrown using <see cref="TryReadFrame"/> caller.
        ///
        /// </summary>
        /// <param name="readableBuffer">Buffer containing data read from reader</param>
        /// <param name="consumed">
        /// <see cref="ParseRequiredBytes{T}"/> will set the consumed to the Position of the last 'read' byte
        /// </param>
        /// <param name="examined">
        /// <see cref="ParseRequiredBytes{T}"/> will set examined to same position as consumed.
        /// </param>
        /// <param name="element">
        /// Should only be used for parsers where state must be maintained across parse attempts.
        /// Recommend instead to create an internal buffer and parse those.  
        /// </param>
        /// <param name="ex">Set to an exception if a an exception occurs during parsing.</param>
        /// <returns>True if parsed</returns>
        bool ReadFrame(ReadOnlySequence<byte> readableBuffer, out SequencePosition consumed, out SequencePosition examined, ref T element, out Exception ex);
    }
}
