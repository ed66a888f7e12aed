using System.Buffers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    /// <summary>
    /// Hosted service that takes logged data in portions and finishes a log with CommitAsync. Each
    /// returns a bool.
    /// </summary>
    public interface ITrafficUploader : IHostedService
    {
        bool Enabled { get; }

        Task<bool> BatchPortion(IChannelLogger logger, ReadOnlySequence<byte> data);

        Task<bool> CommitAsync(IChannelLogger logger, IEnumerable<KeyValuePair<string, string>> additionalMetadata = null);

        string CreateFileName(string loggerName);

        string GetFileUri(string loggerName);
    }
}
