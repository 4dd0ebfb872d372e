// Stand-in for Plugin.Permissions (not served on NuGet here): the stand-in device grants what is requested.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Unknown,
        Camera,
        Location,
        Microphone,
        Storage
    }

    public enum PermissionStatus
    {
        Denied,
        Disabled,
        Granted,
        Restricted,
        Unknown
    }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static IPermissions Current
        {
            get { return PermissionsImplementation.Current; }
        }
    }

    /// <summary>
    /// A permission is denied until it is requested; the stand-in user then grants it, and it stays
    /// granted.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        private readonly HashSet<Permission> _Granted = new HashSet<Permission>();

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            lock (_Granted)
            {
                return Task.FromResult(_Granted.Contains(permission) ? PermissionStatus.Granted : PermissionStatus.Denied);
            }
        }

        /// <summary>
        /// A rationale is only asked for after the user has refused once, which never happens here.
        /// </summary>
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(false);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            lock (_Granted)
            {
                foreach (var permission in permissions)
                {
                    _Granted.Add(permission);
                    results[permission] = PermissionStatus.Granted;
                }
            }

            return Task.FromResult(results);
        }

        /// <summary>
        /// Requests are answered at once here, so no system result is ever awaited.
        /// </summary>
        public void OnRequestPermissionsResult(int requestCode, string[] permissions, Android.Content.PM.Permission[] grantResults)
        {
        }
    }
}
