// Stands in for Xamarin.Essentials' Launcher. A phone opens a link in the app that handles it; here the
// link goes to the host that runs the app (OpenRequested), which shows it.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Opens links in other apps.</summary>
    public static class Launcher
    {
        /// <summary>For the host standing in for the phone's other apps: raised with each link to open.</summary>
        public static event EventHandler<string> OpenRequested;

        /// <summary>Opens <paramref name="uri"/>; false when nothing can open it.</summary>
        public static Task<bool> TryOpenAsync(string uri)
        {
            EventHandler<string> openRequested = OpenRequested;
            if (openRequested == null)
            {
                return Task.FromResult(false);
            }

            openRequested(null, uri);
            return Task.FromResult(true);
        }
    }
}
