/*
 * Registers a batch processor once as a singleton and exposes that same instance under its base
 * type and as a hosted service.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;

namespace SyveVik.Devices.Utility.Pipelines.Services
{
    public static class BatchProcessingServiceExtensions
    {
        public static IServiceCollection AddHostedBatchProcessor<TService, TItem>(this IServiceCollection collection)
            where TService : BatchProcessingService<TItem>
        {
            // The factories resolve the already registered TService, so the host and injected
            // consumers share one object instead of each getting its own.
            return collection
                .AddSingleton<TService>()
                .AddSingleton((Func<IServiceProvider, BatchProcessingService<TItem>>) (provider => provider.GetRequiredService<TService>()))
                .AddSingleton((Func<IServiceProvider, IHostedService>) (provider => provider.GetRequiredService<TService>()));
        }
        
        /// <summary>
        /// Same three registrations, keyed to the Entity Framework base type.
        /// </summary>
        public static IServiceCollection AddHostedEntityFrameworkBatchProcessor<TService, TItem>(this IServiceCollection collection)
            where TService : EntityFramework.EntityFrameworkBatchProcessingService<TItem>
        {
            return collection
                .AddSingleton<TService>()
                .AddSingleton((Func<IServiceProvider, EntityFramework.EntityFrameworkBatchProcessingService<TItem>>) (provider => provider.GetRequiredService<TService>()))
                .AddSingleton((Func<IServiceProvider, IHostedService>) (provider => provider.GetRequiredService<TService>()));
        }
    }
}
