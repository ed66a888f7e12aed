/*
 * Reads fixed-length frames: waits until FrameLength bytes are buffered, lets ParseFrame decode
 * them, and on success consumes exactly one frame.
 */
using System;
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    /// <summary>
    /// Use when the frame size is static. E.g. 1024 bytes with no control items like StartOfFrame, etc.
    /// </summary>
    public abstract class StaticSizeFrameReader<T> : FrameReader<T>
    {
        public abstract int FrameLength { get; }
        protected abstract bool ParseFrame(ReadOnlySpan<byte> span, ref T element);

        protected virtual void HandleError(Exception ex)
        {
        }

        public override bool ReadFrame(ReadOnlySequence<byte> readableBuffer,
            out SequencePosition consumed, out SequencePosition examined, ref T element, out Exception e)
        {
            consumed = readableBuffer.Start;
            examined = readableBuffer.End;
            e = null;

            // Too short: nothing consumed and everything examined, so the pipe waits for more
            // bytes before calling again.
            if (readableBuffer.Length < FrameLength)
            {
                return false;
            }

            try
            {
                // The span covers the whole readable buffer, not only FrameLength bytes; a
                // multi-segment buffer is copied into a new array first.
                var span = readableBuffer.IsSingleSegment
                    ? readableBuffer.First.Span
                    : readableBuffer.ToArray().AsSpan();

                if (ParseFrame(span, ref element))
                {
                    // Example: with FrameLength 1024 and 1500 bytes buffered, 1024 are consumed
                    // and 476 remain for the next call.
                    consumed = examined = readableBuffer.GetPosition(FrameLength);

                    return true;
                }
            }
            catch (Exception ex)
            {
                // Exceptions are reported through e and the failing frame is consumed.
                HandleError(ex);
                e = ex;
                consumed = examined = readableBuffer.GetPosition(FrameLength);
            }

            // Reached when ParseFrame returns false or throws; a false return leaves nothing
            // consumed while everything is examined.
            return false;
        }
    }
}
