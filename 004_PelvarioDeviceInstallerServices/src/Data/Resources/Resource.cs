using System;
using System.ComponentModel;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    /// <summary>
    /// A resource whose data and state are set by its owner. Each change raises PropertyChanged
    /// ("Data", "State"); OnError keeps the exception, moves to the Error state and raises Error.
    /// </summary>
    public class Resource<T> : IResource<T>
    {
        private T _data;
        private ResourceState _state;

        public Resource(T data, ResourceState state)
        {
            _data = data;
            _state = state;
        }

        public T Data => _data;

        public ResourceState State => _state;

        /// <summary>
        /// The failure that put the resource in the Error state, if any.
        /// </summary>
        public Exception Exception { get; private set; }

        public event PropertyChangedEventHandler PropertyChanged;

        public event EventHandler<ResourceErrorEventArgs> Error;

        public void SetData(T data, ResourceState state)
        {
            _data = data;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Data)));
            SetState(state);
        }

        public void OnError(Exception exception)
        {
            Exception = exception;
            SetState(ResourceState.Error);
            Error?.Invoke(this, new ResourceErrorEventArgs(exception));
        }

        private void SetState(ResourceState state)
        {
            _state = state;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(State)));
        }
    }

    public class ResourceErrorEventArgs : EventArgs
    {
        public ResourceErrorEventArgs(Exception exception)
        {
            Exception = exception;
        }

        public Exception Exception { get; }
    }
}
