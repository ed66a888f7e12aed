/*
 * Loads a server list page by page into a resource whose Data grows as pages arrive. AsResource
 * creates the inner Paged resource and requests the first page. Each later LoadNextPage call
 * fetches the next window from the running skip offset on a background task, drops items already
 * received, converts the rest through save and publishes the whole list as Success, or logs the
 * exception and reports Error. A lock shared by the loading and completion flags lets at most one
 * fetch run at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Services.Data.Remote;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    /// <summary>
    /// A server list read one page at a time. AsResource fetches the first page; LoadNextPage the next
    /// one. Items the comparer finds among those already received are dropped; the rest go through save
    /// and are appended to Data.
    /// </summary>
    public class PagedRemoteResource<TLocal, TRemote>
    {
        private readonly int _pageSize;
        /// <summary>
        /// The arguments are skip, page size and token. Skip counts every raw item fetched so far,
        /// duplicates included.
        /// </summary>
        private readonly Func<int, int, CancellationToken, Task<IPagedList<TRemote>>> _fetch;
        private readonly Func<IEnumerable<TRemote>, IEnumerable<TLocal>> _save;
        private readonly IEqualityComparer<TRemote> _comparer;

        public PagedRemoteResource(int pageSize, Func<int, int, CancellationToken, Task<IPagedList<TRemote>>> fetch,
            Func<IEnumerable<TRemote>, IEnumerable<TLocal>> save, IEqualityComparer<TRemote> comparer = null)
        {
            _pageSize = pageSize;
            _fetch = fetch;
            _save = save;
            // Without a comparer, items use default equality, which for classes that do not
            // override Equals means reference equality.
            _comparer = comparer ?? EqualityComparer<TRemote>.Default;
        }

        public IPagedResource<TLocal> AsResource(CancellationToken cancellationToken = default)
        {
            var resource = new Paged(this);
            resource.LoadNextPage(cancellationToken);
            return resource;
        }

        private class Paged : Resource<IEnumerable<TLocal>>, IPagedResource<TLocal>
        {
            private readonly PagedRemoteResource<TLocal, TRemote> _source;
            /// <summary>
            /// _received keeps the raw items for the duplicate check, and _items keeps the saved
            /// local items in the order they arrived.
            /// </summary>
            private readonly List<TRemote> _received = new List<TRemote>();
            private readonly List<TLocal> _items = new List<TLocal>();
            private int _skip;
            private bool _isLoading, _isComplete;

            public Paged(PagedRemoteResource<TLocal, TRemote> source) : base(new List<TLocal>(), ResourceState.Loading)
            {
                _source = source;
            }

            public int TotalItemCount { get; private set; }

            public bool LoadNextPage(CancellationToken cancellationToken = default)
            {
                lock (_items)
                {
                    // A call made during a fetch, or after the last page, returns false and starts
                    // nothing.
                    if (_isLoading || _isComplete)
                        return false;
                    _isLoading = true;
                }
                if (State != ResourceState.Loading)
                    SetData(Data, ResourceState.Loading);

                Task.Run(async () =>
                {
                    try
                    {
                        var page = await _source._fetch(_skip, _source._pageSize, cancellationToken);
                        // A null page, or one with null Items, counts as empty, and since 0 is
                        // less than the page size it marks the list complete.
                        var remote = page?.Items?.ToList() ?? new List<TRemote>();
                        var fresh = remote.Where(r => !_received.Contains(r, _source._comparer)).ToList();
                        _received.AddRange(fresh);
                        _items.AddRange(_source._save(fresh));
                        // Skip advances by the whole page, duplicates included. For example, with
                        // a page of 20 in which 3 were already seen, 17 items are saved and skip
                        // grows by 20.
                        _skip += remote.Count;
                        TotalItemCount = page?.Total ?? _skip;
                        // Example: with a page size of 20 and a total of 45, the pages hold 20, 20
                        // and 5 items. After the third page, skip is 45, which reaches the total,
                        // so the list is complete.
                        _isComplete = remote.Count < _source._pageSize || _skip >= TotalItemCount;
                        // A snapshot is published, so a later page does not change a list that
                        // subscribers already hold.
                        var data = _items.ToList();
                        Loaded();
                        SetData(data, ResourceState.Success);
                    }
                    catch (Exception e)
                    {
                        Log.Error(e, "Unable to fetch a page of {Type}", typeof(TLocal).Name);
                        Loaded();
                        // The complete flag is left unchanged and skip has not moved, so a later
                        // LoadNextPage retries the same window.
                        OnError(e);
                    }
                });
                // True means a fetch was started, not that it succeeded.
                return true;
            }

            /// <summary>
            /// Cleared before the state changes, so a caller woken by the change can ask for the next page.
            /// </summary>
            private void Loaded()
            {
                lock (_items)
                    _isLoading = false;
            }
        }
    }
}
