/*
 * Base for file services: options carry a root directory and task scheduler, and subclasses
 * implement CreatePath to turn a key and optional prefix into a path.
 */
using System.Threading.Channels;

namespace SyveVik.Devices.Utility.Pipelines.Files
{
    public class FileServiceOptions
    {
        public string RootDirectory { get; set; }
        public System.Threading.Tasks.TaskScheduler Scheduler { get; set; }

    }

    public abstract class FileService
    {
        protected readonly FileServiceOptions _options;
        protected Channel<object> _mainChannel;
        protected abstract string CreatePath(string pathKey, string prefix = null);

        protected FileService(FileServiceOptions options)
        {
            _options = options;
        }
    }
}
