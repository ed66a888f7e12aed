/*
 * Builds a base for view models that can show toasts when the device gains or loses internet
 * access. It also nests a helper that forwards a resource's data, state and error notifications to
 * callbacks. Setting ShouldShowNetworkConnectivityAlerts to true resolves the toast factory and
 * localization service, subscribes to Xamarin.Essentials connectivity changes and records the
 * current access. The handler then compares each change with that record to pick a toast.
 * ResourceWrapper.SetResource, given a different resource, unhooks the old one, announces data and
 * state, then hooks the new one.
 */
using System;
using System.Threading.Tasks;
using Pelvario.DeviceInstaller.Core.Base;
using Pelvario.DeviceInstaller.Services;
using Pelvario.DeviceInstaller.Services.Data;
using Pelvario.DeviceInstaller.Services.Data.Resources;
using Pelvario.DeviceInstaller.UI.Services;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace Pelvario.DeviceInstaller.UI.ViewModels
{
    public class BaseViewModel : Attachable
    {
        private IToast.Factory _toastFactory;
        private ILocalizationService _localizationService;
        /// <summary>
        /// Last recorded network access; the handler compares each change against it to detect
        /// moves into or out of internet access.
        /// </summary>
        private NetworkAccess _currentNetworkAccess;
        private bool _shouldShowNetworkConnectivityAlerts;

        public bool ShouldShowNetworkConnectivityAlerts
        {
            get { return _shouldShowNetworkConnectivityAlerts; }
            // Dependencies are resolved lazily on first enable, so view models that never show
            // alerts never resolve them; disabling only unsubscribes and keeps them.
            set
            {
                _shouldShowNetworkConnectivityAlerts = value;
                if (_shouldShowNetworkConnectivityAlerts)
                {
                    if (this._toastFactory == null)
                    {
                        _toastFactory = DependencyService.Resolve<IToast.Factory>();
                    }

                    if (this._localizationService == null)
                    {
                        _localizationService = DependencyService.Resolve<ILocalizationService>();
                    }

                    Connectivity.ConnectivityChanged += Connectivity_ConnectivityChanged;
                    // Recorded at subscription time so the first change event is compared with the
                    // access in force when alerts were enabled.
                    _currentNetworkAccess = Connectivity.NetworkAccess;
                }
                else
                {
                    Connectivity.ConnectivityChanged -= Connectivity_ConnectivityChanged;
                }
            }
        }

        private async void Connectivity_ConnectivityChanged(object sender, ConnectivityChangedEventArgs e)
        {
            // Only crossings of the Internet boundary show a toast. Internet to
            // ConstrainedInternet or None shows the no-internet message, and None to Internet
            // shows the restored one. A change such as None to Local shows nothing.
            if (e.NetworkAccess != NetworkAccess.Internet && _currentNetworkAccess == NetworkAccess.Internet)
            {
                await ShowPopup_NoInternet();
            }
            else if (e.NetworkAccess == NetworkAccess.Internet && _currentNetworkAccess != NetworkAccess.Internet)
            {
                await ShowPopup_ConnectionRestored();
            }

            // Read from Connectivity.NetworkAccess after the toast is awaited, not from the event
            // arguments, so the next comparison uses the latest reading.
            _currentNetworkAccess = Connectivity.NetworkAccess;
        }

        /// <summary>
        /// Relies on the factory and localization service resolved when alerts were enabled; until
        /// then both fields are null. The returned task completes after the main-thread callback
        /// has shown the toast.
        /// </summary>
        internal async Task ShowPopup_NoInternet()
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                _toastFactory(_localizationService.GetString("Activation_Error_NoInternet"), IToast.Duration.Short).Show();
            });
        }

        internal async Task ShowPopup_ConnectionRestored()
        {
            await Device.InvokeOnMainThreadAsync(() =>
            {
                _toastFactory(_localizationService.GetString("Activation_Error_Connection_Restored"), IToast.Duration.Short).Show();
            });
        }


        /// <summary>
        /// Wrapper class that watches the given resource for changes.
        /// </summary>
        protected class ResourceWrapper<T>
        {
            /// <summary>
            /// Property changed handler for resource data change.
            /// </summary>
            public delegate void OnResourceDataChanged();

            /// <summary>
            /// Property changed handler for resource state changed.
            /// </summary>
            public delegate void OnResourceStateChanged();

            /// <summary>
            /// Event handler for handling errors in the given resource.
            /// </summary>
            public delegate void OnResourceError(ResourceErrorEventArgs e);

            /// <summary>
            /// Change the watched resource through SetResource so event subscriptions move with it;
            /// assigning the field directly skips unhooking and hooking.
            /// </summary>
            internal IResource<T> Resource;

            /// <summary>
            /// Gets the data of the given resource
            /// </summary>
            public T Data => Resource != null ? Resource.Data : default;

            /// <summary>
            /// Get the current state for the given resource
            /// </summary>
            public ResourceState ResourceState => Resource != null ? Resource.State : ResourceState.Idle;

            /// <summary>
            /// Occurs when resource data has change.
            /// </summary>
            public OnResourceDataChanged DataChanged { get; }

            /// <summary>
            /// Occurs when resource state has changed.
            /// </summary>
            public OnResourceStateChanged StateChanged { get; }

            /// <summary>
            /// Occurs when an error occurs in the given resource.
            /// </summary>
            public OnResourceError Error { get; }

            /// <summary>
            /// Constructs a resource wrapper for Resource Watching. The resource that
            /// will be watched can be set using the <see cref="SetResource"/>
            /// </summary>
            public ResourceWrapper(
                OnResourceDataChanged dataChanged = null,
                OnResourceStateChanged stateChanged = null,
                OnResourceError error = null)
            {
                DataChanged = dataChanged;
                StateChanged = stateChanged;
                Error = error;
            }

            /// <summary>
            /// Constructs a resource wrapper for Resource Watching
            /// </summary>
            public ResourceWrapper(
                IResource<T> resource,
                OnResourceDataChanged dataChanged = null,
                OnResourceStateChanged stateChanged = null,
                OnResourceError error = null) : this(dataChanged, stateChanged, error)
            {
                // Runs after the chained constructor stored the callbacks, so DataChanged and
                // StateChanged fire once during construction when resource is not null.
                SetResource(resource);
            }

            /// <summary>
            /// Sets the resource to be watched.
            /// </summary>
            public IResource<T> SetResource(IResource<T> resource)
            {
                // Passing the current resource again, or null while none is set, returns at once
                // without re-firing callbacks or subscribing twice.
                if (Equals(resource, this.Resource))
                {
                    return resource;
                }

                if (Resource != null)
                {
                    Resource.PropertyChanged -= Resource_PropertyChanged;
                    Resource.Error -= Resource_Error;
                }

                Resource = resource;
                // Fired after the swap and before hooking, so listeners reading Data and
                // ResourceState see the new resource; for null they get default(T) and Idle.
                DataChanged?.Invoke();
                StateChanged?.Invoke();

                if (Resource != null)
                {
                    Resource.PropertyChanged += Resource_PropertyChanged;
                    Resource.Error += Resource_Error;
                }

                // Returns the argument so a caller can set and keep the resource in one
                // expression.
                return resource;
            }

            private void Resource_Error(object sender, ResourceErrorEventArgs e)
            {
                Error?.Invoke(e);
            }

            private void Resource_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
            {
                // nameof yields only the member name, so these compare against "Data" and "State";
                // any other property change is ignored.
                if (e.PropertyName == nameof(IResource<T>.Data))
                {
                    DataChanged?.Invoke();
                }

                if (e.PropertyName == nameof(IResource.State))
                {
                    StateChanged?.Invoke();
                }
            }
        }

        public virtual void OnAppearing()
        {
        }

        public virtual void OnDisappearing()
        {
        }
    }
}
