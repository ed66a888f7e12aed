/*
 * Registers DefaultTransportLoggerFactory as the singleton ITransportLoggerFactory, so every
 * resolve in the container gets the same factory.
 */
using Microsoft.Extensions.DependencyInjection;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public static class LoggerTransportServiceCollectionExtensions
    {
        public static IServiceCollection AddDefaultTransportLoggerFactory(this IServiceCollection services)
        {
            return services.AddSingleton<ITransportLoggerFactory, DefaultTransportLoggerFactory>();
        }
    }
}
