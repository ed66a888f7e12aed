/*
 * Posts asynchronously a connection summary from its start and end times, connection context and
 * an optional extra object.
 */
using System;
using System.Threading.Tasks;
using SyveVik.Devices.Abstractions.Connections;

namespace SyveVik.Devices.Utility.Pipelines.Services
{
    public interface IConnectionSummaryService
    {
        Task PostConnectionSummaryAsync(DateTimeOffset          start,DateTimeOffset end, ConnectionContext connectionContext , object context = null);
    }
}
