using System.Buffers;
using System.Collections.Generic;
using System.Threading.Tasks;
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    /// <summary>
    /// Hosted service that takes logged data in numbered batches and finishes a log with
    /// CommitAsync. Each returns a bool; a false Upload is reported when FlagTransportAsBad is set.
    /// </summary>
    public interface ITrafficUploader : IHostedService
    {
        bool Enabled { get; }

        bool FlagTransportAsBad { get; }

        Task<bool> BatchPortion(IChannelLogger logger, ReadOnlySequence<byte> data);

        /// <summary>
        /// Uploads batch <paramref name="batchCount"/> of the logger's traffic; <paramref name="offset"/>
        /// is where the batch starts in the logger's current read.
        /// </summary>
        Task<bool> Upload(IChannelLogger logger, int batchCount, long offset, ReadOnlySequence<byte> data);

        Task<bool> CommitAsync(IChannelLogger logger, IEnumerable<KeyValuePair<string, string>> additionalMetadata = null);

        string CreateFileName(string loggerName);

        string GetFileUri(string loggerName);
    }
}
