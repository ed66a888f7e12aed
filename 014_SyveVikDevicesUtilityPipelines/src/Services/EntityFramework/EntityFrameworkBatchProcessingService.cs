/*
 * Collects dequeued entities in a locked list; each batch run creates a context, moves every
 * collected entity into it, and saves once. If the saved count differs from the base class's
 * _batched count, a warning is logged and nothing is retried.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

using Microsoft.Extensions.Logging;

namespace SyveVik.Devices.Utility.Pipelines.Services.EntityFramework
{
    public abstract class EntityFrameworkBatchProcessingService<TEntity> : BatchProcessingService<TEntity>
    {
        private readonly IEntityFrameworkContextFactory<TEntity> _contextFactory;
        
        /// <summary>
        /// Shared between the dequeue callback and PerformBatch; every access holds _listLock.
        /// </summary>
        private readonly List<TEntity> _items;

        private readonly object _listLock = new object();

        public EntityFrameworkBatchProcessingService(IEntityFrameworkContextFactory<TEntity> contextFactory, BatchProcessingOptions batchProcessingOptions, ILogger<EntityFrameworkBatchProcessingService<TEntity>> logger = null) : base(batchProcessingOptions, logger)
        {
            _contextFactory = contextFactory;
            _items = new List<TEntity>();
        }

        protected override Task OnDequeuedFromBatch(TEntity item)
        {
            lock (_listLock)
            {
                _items.Add(item);   
            }
            
            return Task.CompletedTask;
        }

        protected override async Task PerformBatch()
        {
            var saved = 0;
            
            using (var context = _contextFactory.CreateContext())
            {
                AddItemsToContext(context);
                
                // Uses no cancellation token, so a save that has started runs to its end.
                saved = await context.SaveChangesAsync(CancellationToken.None);
            }
            
            if (saved != _batched)
            {
                _logger.LogWarning("Entity save count did not match batch count");
            }
        }

        private void AddItemsToContext(IEntityFrameworkContext<TEntity> context)
        {
            // AddRange and Clear share one lock, so an item dequeued during a save waits in the
            // list for the next batch instead of being lost or saved twice.
            lock (_listLock)
            {
                context.AddRange(_items);
                
                _items.Clear();
            }
        }
    }
}
