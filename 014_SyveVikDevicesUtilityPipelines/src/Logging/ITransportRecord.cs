/*
 * Record of one transport: its id and string key-value metadata.
 */
using System.Collections.Generic;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public interface ITransportRecord
    {
        string                      TransportId { get; }
        IDictionary<string, string> Metadata    { get; }
    }
}
