using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace Pelvario.DeviceInstaller.Services.Data.Resources
{
    /// <summary>
    /// Base proxy for asynchronous results. It implements INotifyPropertyChanged so bindings can
    /// follow State, and Data in the typed form.
    /// </summary>
    [SuppressMessage("ReSharper", "TypeParameterCanBeVariant")]
    public interface IResource : INotifyPropertyChanged
    {
        /// <summary>
        /// Property that indicates the state of the resource proxy.
        /// </summary>
        ResourceState State { get; }

        /// <summary>
        /// Cascades errors from a resource to bindees.
        /// </summary>
        event EventHandler<ResourceErrorEventArgs>? Error;
    }

    /// <summary>
    /// Data belongs to an ongoing fetch, so read it together with State.
    /// </summary>
    [SuppressMessage("ReSharper", "TypeParameterCanBeVariant")]
    public interface IResource<T> : IResource
    {
        /// <summary>
        /// Property that represents the resource data.
        /// </summary>
        T Data { get; }
    }
}
