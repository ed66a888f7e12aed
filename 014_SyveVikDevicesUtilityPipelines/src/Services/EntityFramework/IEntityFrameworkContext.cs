/*
 * Disposable unit of work that adds a batch of items and saves them asynchronously, returning an
 * int.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace SyveVik.Devices.Utility.Pipelines.Services.EntityFramework
{
    public interface IEntityFrameworkContext<in T> : IDisposable
    {
        void AddRange(IEnumerable<T> items);
        Task<int> SaveChangesAsync(CancellationToken token);
    }
}
