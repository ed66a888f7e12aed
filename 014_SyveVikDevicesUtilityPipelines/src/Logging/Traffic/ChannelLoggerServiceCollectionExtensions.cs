/*
 * Registers ChannelLoggerFactory and the chosen uploader as singletons. Each is exposed under its
 * interface and as a hosted service through forwarding factories, so all registrations of one type
 * resolve the same instance. Options bind from the given configuration.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Logging.Traffic
{
    public static class ChannelLoggerServiceCollectionExtensions
    {
        public static IServiceCollection AddChannelLoggerFactory<TUploadHandler>(this IServiceCollection services, IConfiguration configuration = null) where TUploadHandler : class, ITrafficUploader
        {
            // Without a configuration the options keep their defaults.
            if (configuration != null)
                services.Configure<ChannelLoggerFactoryOptions>(configuration);

            // The forwarding lambdas are needed: registering the concrete type directly under each
            // interface would build separate singletons.
            return services.AddOptions()
                .AddSingleton<ChannelLoggerFactory>()
                .AddSingleton<IChannelLoggerFactory>(s => s.GetRequiredService<ChannelLoggerFactory>())
                .AddSingleton<IHostedService>(s => s.GetRequiredService<ChannelLoggerFactory>())
                .AddSingleton<TUploadHandler>()
                .AddSingleton<ITrafficUploader>(s => s.GetRequiredService<TUploadHandler>())
                .AddSingleton<IHostedService>(s => s.GetRequiredService<TUploadHandler>());
        }
    }
}
