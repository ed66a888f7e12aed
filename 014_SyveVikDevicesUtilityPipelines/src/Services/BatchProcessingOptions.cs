using System;

namespace SyveVik.Devices.Utility.Pipelines.Services
{
    /// <summary>
    /// When a <see cref="BatchProcessingService{TItem}"/> performs its batch.
    /// </summary>
    public class BatchProcessingOptions
    {
        /// <summary>
        /// A batch is performed as soon as it holds this many items.
        /// </summary>
        public int BatchSize { get; set; } = 100;

        /// <summary>
        /// A batch is performed at the latest this long after its first item was dequeued.
        /// </summary>
        public TimeSpan FlushInterval { get; set; } = TimeSpan.FromSeconds(5);
    }
}
