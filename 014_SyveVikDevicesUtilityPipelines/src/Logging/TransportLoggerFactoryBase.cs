/*
 * Tracks each TransportLogger it creates by id until that logger's Completion settles. It then
 * removes the logger and, if it completed without fault, runs the subclass's
 * ProcessTransportLogger on the thread pool. A faulted logger is logged and dropped without
 * processing.
 */
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Logging
{
    public abstract class TransportLoggerFactoryBase : ITransportLoggerFactory
    {
        private readonly ConcurrentDictionary<string, TransportLogger> _loggers = new ConcurrentDictionary<string, TransportLogger>();
        private readonly IHostApplicationLifetime _lifetime;

        protected TransportLoggerFactoryBase(IHostApplicationLifetime lifetime, ILogger logger)
        {
            Logger = logger;
            _lifetime = lifetime;
        }

        protected abstract Task ProcessTransportLogger(TransportLogger logger);
        protected ILogger Logger { get; }

        public ITransportLogger CreateLogger(string id)
        {
            var logger = new TransportLogger(id);
            // An id already tracked is not replaced. The new logger is still returned but gets no
            // completion handling.
            if (_loggers.TryAdd(id, logger))
                logger.Completion.Task.ContinueWith(HandleCompletion, id);
            return logger;
        }

        private void HandleCompletion(Task<object> task, object arg2)
        {
            // The id arrives as the ContinueWith state.
            if (!(arg2 is string id)) return;
            if (!_loggers.TryRemove(id, out var tl))
            {
                Logger.LogError($"No TransportLogger found matching id {id}");
            }
            else if (task.IsFaulted)
            {
                Logger.LogError(task.Exception, $"TransportLogger faulted {id}");
            }
            else
            {
                // Fire and forget: exceptions from ProcessTransportLogger are not observed here.
                _ = Task.Run(async () => await ProcessTransportLogger(tl));
            }
        }
    }
}
