using System;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Files
{
    /// <summary>
    /// Appends items to one file through its <see cref="FileService"/>'s write queue. Writes
    /// after Dispose are refused.
    /// </summary>
    public class FileWriter<T> : IDisposable
    {
        private readonly ChannelWriter<object> _channel;
        private readonly Func<T, ReadOnlyMemory<byte>> _serializer;
        private bool _isDisposed;

        internal FileWriter(string path, ChannelWriter<object> channel, Func<T, ReadOnlyMemory<byte>> serializer)
        {
            Path = path;
            _channel = channel;
            _serializer = serializer;
        }

        /// <summary>
        /// The file written to.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// Queues <paramref name="item"/>; the task completes when its bytes are in the file.
        /// </summary>
        public Task WriteAsync(T item)
        {
            if (_isDisposed)
                throw new ObjectDisposedException(nameof(FileWriter<T>));

            var completion = new TaskCompletionSource<object>(TaskCreationOptions.RunContinuationsAsynchronously);
            var write = new FileService.FileWrite { Path = Path, Data = _serializer(item), Completion = completion };

            if (!_channel.TryWrite(write))
                completion.SetException(new InvalidOperationException("The file service has completed"));

            return completion.Task;
        }

        public void Dispose()
        {
            _isDisposed = true;
        }
    }
}
