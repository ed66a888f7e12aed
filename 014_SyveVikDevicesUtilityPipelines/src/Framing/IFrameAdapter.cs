/*
 * Processes a readable byte sequence with a buffer writer for output, returning a
 * FrameProcessResult.
 */
using System.Buffers;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    public interface IFrameAdapter 
    {
        ValueTask<FrameProcessResult> ProcessSequence(in ReadOnlySequence<byte> readableBuffer, IBufferWriter<byte> writer);
    }
}
