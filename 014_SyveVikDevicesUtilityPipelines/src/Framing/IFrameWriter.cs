using System.Buffers;

namespace SyveVik.Devices.Utility.Pipelines.Framing
{
    /// <summary>
    /// Contravariant in T, so a writer for a base type can frame derived elements. It returns the
    /// number of bytes written into writer.
    /// </summary>
    public interface IFrameWriter<in T>
    {
        /// <summary>
        /// Method that writes frame out to an instance of <see cref="IFramedPipeWriter{T}"/>
        /// If instance does not have a BufferWriter, the method throws NotImplementedException.
        /// <seealso cref="FramingPipeWriter{T}(IFrameWriter{T}, Microsoft.Extensions.Options.IOptions{System.IO.Pipelines.PipeOptions})"/>
        /// <seealso cref="FramingPipeWriter{T}(IFrameWriter{T}, System.IO.Pipelines.Pipe)"/>
        /// <seealso cref="FramingPipeWriter{T}(System.IO.Pipelines.PipeWriter, IFrameWriter{T})"/> 
        /// These constructors will create/use instance of Pipe that can be used to create a SreamPipeWriter and a PipeWriter.
        /// </summary>
        /// <param name="element">Element to be framed</param>
        /// <param name="writer">Already existing BufferWriter from a pipe writer.</param> 
        /// <returns>Number of bytes written</returns>
        int WriteFrame(T element, IBufferWriter<byte> writer);
    }
}
