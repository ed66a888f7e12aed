/*
 * Abstract base for decoders that try to read one T from a byte sequence, reporting positions and
 * any exception through out parameters.
 */
using System;
using System.Buffers;
using System.Diagnostics.CodeAnalysis;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    public abstract class FrameReader<T> : IFrameReader<T>
    {
        public abstract bool ReadFrame(
            ReadOnlySequence<byte> readableBuffer,
            out SequencePosition consumed,
            out SequencePosition examined,
            ref T element, out Exception ex);
    }
}
