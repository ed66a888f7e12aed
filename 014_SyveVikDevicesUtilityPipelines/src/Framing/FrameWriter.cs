/*
 * Abstract base for encoding one element into an IBufferWriter, returning an int.
 */
using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    public abstract class FrameWriter<T> : IFrameWriter<T>
    {
        public abstract int WriteFrame(T element, IBufferWriter<byte> writer);
    }
}
