// Stands in for Xamarin.Essentials' Permissions and PermissionStatus. A phone asks the user once and
// remembers the answer; here each permission is unknown until requested and granted when requested (the
// camera is the host's typed-text stand-in), and the answer is kept while the program runs.
using System;
using System.Collections.Concurrent;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    /// <summary>Whether a permission is given.</summary>
    public enum PermissionStatus
    {
        /// <summary>Not asked yet.</summary>
        Unknown = 0,

        /// <summary>Refused.</summary>
        Denied = 1,

        /// <summary>Turned off on the device.</summary>
        Disabled = 2,

        /// <summary>Given.</summary>
        Granted = 3,

        /// <summary>Limited by the device's policy.</summary>
        Restricted = 4
    }

    /// <summary>Checks and requests the app's permissions.</summary>
    public static class Permissions
    {
        private static readonly ConcurrentDictionary<Type, PermissionStatus> _statuses = new ConcurrentDictionary<Type, PermissionStatus>();

        /// <summary>Whether <typeparamref name="TPermission"/> is given.</summary>
        public static Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().CheckStatusAsync();
        }

        /// <summary>Asks for <typeparamref name="TPermission"/>.</summary>
        public static Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : BasePermission, new()
        {
            return new TPermission().RequestAsync();
        }

        /// <summary>A permission.</summary>
        public abstract class BasePermission
        {
            /// <summary>Whether this permission is given.</summary>
            public virtual Task<PermissionStatus> CheckStatusAsync()
            {
                return Task.FromResult(_statuses.TryGetValue(GetType(), out PermissionStatus status) ? status : PermissionStatus.Unknown);
            }

            /// <summary>Asks for this permission; the user gives it.</summary>
            public virtual Task<PermissionStatus> RequestAsync()
            {
                _statuses[GetType()] = PermissionStatus.Granted;
                return Task.FromResult(PermissionStatus.Granted);
            }
        }

        /// <summary>Use of the camera.</summary>
        public class Camera : BasePermission
        {
        }
    }
}
