using System;
using System.Threading.Tasks;

namespace SyveVik.Devices.ESeries.Application
{
    /// <summary>
    /// Allows multiple callers to lease resources until a later time which allows tasks to be completed using connected individual resources.
    /// </summary>
    public interface IAsyncResourceCounter
    {
        /// <summary>
        /// Leases a single resource that should be disposed of later. Once all resources have been returned to the counter, the task may return.
        /// </summary>
        IDisposable LeaseResource(string lessee);
        /// <summary>
        /// Completes once every lease has been disposed. With none outstanding it is already
        /// complete.
        /// </summary>
        Task WaitForClearance();
    }
}
