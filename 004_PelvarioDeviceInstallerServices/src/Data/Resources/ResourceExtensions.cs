/*
 * Lets the event-driven resource be awaited, completing its task on the first State change away
 * from Loading.
 */
using System;
using System.ComponentModel;
using System.Threading.Tasks;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    public static class ResourceExtensions
    {
        /// <summary>
        /// Completes when the resource leaves the Loading state: with its Data, or with the exception
        /// that put it in the Error state.
        /// </summary>
        public static Task<T> AsTask<T>(this IResource<T> resource)
        {
            var completion = new TaskCompletionSource<T>(TaskCreationOptions.RunContinuationsAsynchronously);

            void Check()
            {
                if (resource.State == ResourceState.Loading)
                    return;
                // The handler unsubscribes before completing, and the TrySet calls tolerate a
                // second Check.
                resource.PropertyChanged -= OnPropertyChanged;
                if (resource.State == ResourceState.Error)
                    completion.TrySetException((resource as Resource<T>)?.Exception ?? new Exception("The resource failed to load"));
                else
                    completion.TrySetResult(resource.Data);
            }

            void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
            {
                if (e.PropertyName == nameof(IResource.State))
                    Check();
            }

            resource.PropertyChanged += OnPropertyChanged;
            // This check catches a resource that had already finished before the handler was
            // attached.
            Check();
            return completion.Task;
        }
    }
}
