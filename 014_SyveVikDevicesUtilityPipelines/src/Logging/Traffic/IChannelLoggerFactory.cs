/*
 * Hosted service that reports whether logging is enabled and creates channel logger scopes by id.
 */
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public interface IChannelLoggerFactory : IHostedService
    {
        bool Enabled { get; }
        IChannelLoggerScope CreateChannelLoggerScope(string scopeId);
    }
}
