// Stand-in for Plugin.Permissions 3 (not served here): CrossPermissions.Current without a phone.
// Every permission has the status in Status (Granted unless the host or a test sets another).
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions
{
    /// <summary>
    /// Gives the permission service; a check or request answers Status for every permission.
    /// </summary>
    public static class CrossPermissions
    {
        public static IPermissions Current { get; } = new PermissionsImplementation();

        public static PermissionStatus Status { get; set; } = PermissionStatus.Granted;

        private class PermissionsImplementation : IPermissions
        {
            public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
            {
                return Task.FromResult(Status);
            }

            public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
            {
                var status = Status;
                return Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => status));
            }
        }
    }
}
