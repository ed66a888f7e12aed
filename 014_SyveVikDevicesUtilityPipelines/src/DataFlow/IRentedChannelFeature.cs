namespace SyveVik.Devices.Utility.Pipelines.DataFlow
{
    /// <summary>
    /// Holds the channel rented for a connection. Scope decides whether it lives with the owner or
    /// with the transport.
    /// </summary>
    public interface IRentedChannelFeature<T>
    {
        
        /// <summary>
        /// Denotes how the the rented channels should be scoped
        /// Defaults to owner.
        ///
        /// Scope can be owner, or transport
        /// </summary>
        string Scope { get; set; }
        IChannelOwner<T> RentedChannel { get; set; }
    }
}
