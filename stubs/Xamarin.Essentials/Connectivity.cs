// Stands in for Xamarin.Essentials' Connectivity, NetworkAccess and ConnectivityChangedEventArgs. A phone
// reports its radio's state; here the host that runs the app stands in for the radio: it sets the state
// with SetNetworkAccess, which raises ConnectivityChanged like a phone whose network comes and goes. The
// app starts online: the back end it talks to runs on this machine.
using System;

namespace Xamarin.Essentials
{
    /// <summary>How far the network reaches.</summary>
    public enum NetworkAccess
    {
        /// <summary>Not known.</summary>
        Unknown = 0,

        /// <summary>No network.</summary>
        None = 1,

        /// <summary>The local network only.</summary>
        Local = 2,

        /// <summary>Limited internet, e.g. behind a sign-in page.</summary>
        ConstrainedInternet = 3,

        /// <summary>The internet.</summary>
        Internet = 4
    }

    /// <summary>The network state after a change.</summary>
    public class ConnectivityChangedEventArgs : EventArgs
    {
        public ConnectivityChangedEventArgs(NetworkAccess access)
        {
            NetworkAccess = access;
        }

        /// <summary>How far the network reaches now.</summary>
        public NetworkAccess NetworkAccess { get; }
    }

    /// <summary>The device's network state.</summary>
    public static class Connectivity
    {
        private static NetworkAccess _networkAccess = NetworkAccess.Internet;

        /// <summary>Raised when the network state changes.</summary>
        public static event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged;

        /// <summary>How far the network reaches now.</summary>
        public static NetworkAccess NetworkAccess => _networkAccess;

        /// <summary>
        /// For the host standing in for the phone's radio: sets the network state and, when it changed,
        /// raises <see cref="ConnectivityChanged"/>.
        /// </summary>
        public static void SetNetworkAccess(NetworkAccess access)
        {
            if (_networkAccess == access)
            {
                return;
            }

            _networkAccess = access;
            ConnectivityChanged?.Invoke(null, new ConnectivityChangedEventArgs(access));
        }
    }
}
