using System;
using System.Threading;
using System.Threading.Tasks;
using Serilog;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    /// <summary>
    /// Cache, then server: load gives the local copy at once; when shouldFetch says so, fetch runs in the
    /// background and save turns its answer into the new local data (state Success). A failure of load,
    /// fetch or save puts the resource in the Error state.
    /// </summary>
    public class RemoteResource<TLocal, TRemote>
    {
        private readonly Func<TLocal> _load;
        private readonly Func<CancellationToken, Task<TRemote>> _fetch;
        private readonly Func<TRemote, TLocal> _save;
        private readonly Func<TLocal, bool> _shouldFetch;

        public RemoteResource(Func<TLocal> load, Func<CancellationToken, Task<TRemote>> fetch, Func<TRemote, TLocal> save, Func<TLocal, bool> shouldFetch)
        {
            _load = load;
            _fetch = fetch;
            _save = save;
            _shouldFetch = shouldFetch;
        }

        public IResource<TLocal> AsResource(CancellationToken cancellationToken = default)
        {
            TLocal local;
            try
            {
                local = _load();
                if (!_shouldFetch(local))
                    return new Resource<TLocal>(local, ResourceState.Success);
            }
            catch (Exception e)
            {
                Log.Error(e, "Unable to load {Type} locally", typeof(TLocal).Name);
                var failed = new Resource<TLocal>(default, ResourceState.Loading);
                failed.OnError(e);
                return failed;
            }

            var resource = new Resource<TLocal>(local, ResourceState.Loading);
            Task.Run(async () =>
            {
                try
                {
                    var remote = await _fetch(cancellationToken);
                    resource.SetData(_save(remote), ResourceState.Success);
                }
                catch (Exception e)
                {
                    Log.Error(e, "Unable to fetch {Type}", typeof(TLocal).Name);
                    resource.OnError(e);
                }
            });
            return resource;
        }
    }
}
