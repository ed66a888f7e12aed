using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Files
{
    public class FileServiceOptions
    {
        public string RootDirectory { get; set; }
        public System.Threading.Tasks.TaskScheduler Scheduler { get; set; }

    }

    /// <summary>
    /// Subclasses decide how a key and an optional prefix map to a file path, using the stored
    /// options. Writes from every <see cref="FileWriter{T}"/> go through one channel and are
    /// appended to their files, in order, by one loop that runs on the options' scheduler (the
    /// default scheduler when none is set).
    /// </summary>
    public abstract class FileService
    {
        protected readonly FileServiceOptions _options;
        protected Channel<object> _mainChannel;
        protected abstract string CreatePath(string pathKey, string prefix = null);

        private readonly Task _writeLoop;

        protected FileService(FileServiceOptions options)
        {
            _options = options;
            _mainChannel = Channel.CreateUnbounded<object>(new UnboundedChannelOptions { SingleReader = true });
            _writeLoop = Task.Factory.StartNew(WriteLoopAsync, CancellationToken.None, TaskCreationOptions.DenyChildAttach,
                options.Scheduler ?? TaskScheduler.Default).Unwrap();
        }

        /// <summary>
        /// A writer that appends items to the file at <see cref="CreatePath"/>(pathKey, prefix).
        /// <paramref name="serializer"/> turns an item into bytes; without one, byte arrays and
        /// memory are written as they are and anything else as its UTF-8 text.
        /// </summary>
        public FileWriter<T> CreateWriter<T>(string pathKey, string prefix = null, Func<T, ReadOnlyMemory<byte>> serializer = null)
        {
            var path = CreatePath(pathKey, prefix);
            return new FileWriter<T>(path, _mainChannel.Writer, serializer ?? DefaultSerializer<T>);
        }

        /// <summary>
        /// Takes no more writes and completes once every queued write is in its file.
        /// </summary>
        public Task CompleteAsync()
        {
            _mainChannel.Writer.TryComplete();
            return _writeLoop;
        }

        private async Task WriteLoopAsync()
        {
            await foreach (var entry in _mainChannel.Reader.ReadAllAsync().ConfigureAwait(false))
            {
                if (entry is not FileWrite write)
                    continue;

                try
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(write.Path)));

                    using var stream = new FileStream(write.Path, FileMode.Append, FileAccess.Write, FileShare.Read);
                    await stream.WriteAsync(write.Data).ConfigureAwait(false);
                    write.Completion?.TrySetResult(null);
                }
                catch (Exception e)
                {
                    write.Completion?.TrySetException(e);
                }
            }
        }

        private static ReadOnlyMemory<byte> DefaultSerializer<T>(T item) => item switch
        {
            byte[] bytes => bytes,
            ReadOnlyMemory<byte> memory => memory,
            Memory<byte> memory => memory,
            null => ReadOnlyMemory<byte>.Empty,
            _ => Encoding.UTF8.GetBytes(item.ToString()),
        };

        /// <summary>
        /// One queued write: the bytes to append to a file.
        /// </summary>
        internal sealed class FileWrite
        {
            public string Path { get; init; }
            public ReadOnlyMemory<byte> Data { get; init; }
            public TaskCompletionSource<object> Completion { get; init; }
        }
    }
}
