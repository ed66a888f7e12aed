using System.Collections.Generic;
using System.Threading;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    /// <summary>
    /// Data arrives one page at a time. TotalItemCount is the server's count, so it can be larger
    /// than the number of items held locally until every page has loaded. A false from LoadNextPage
    /// means no request was made.
    /// </summary>
    public interface IPagedResource : IResource
    {
        /// <summary>
        /// Gets the total number of items that comprise the resource at the server
        /// regardless of whether or not the items are available locally.
        /// </summary>
        int TotalItemCount { get; }

        /// <summary>
        /// Requests the next page from the server.
        /// </summary>
        /// <param name="cancellationToken">
        /// Cancellation token that allows the call to be canceled prior to server response.
        /// </param>
        /// <returns>
        /// Returns <c>true</c> if the next page request was made; otherwise <c>false</c>.
        /// </returns>
        bool LoadNextPage(CancellationToken cancellationToken = default);
    }

    /// <summary>
    /// A paged resource whose Data is every item loaded so far.
    /// </summary>
    public interface IPagedResource<T> : IPagedResource, IResource<IEnumerable<T>>
    {
    }
}
