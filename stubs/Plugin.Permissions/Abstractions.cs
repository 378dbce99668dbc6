// Stand-in for Plugin.Permissions 3 (not served here): the permission API the app core calls.
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Checks and requests the phone's runtime permissions.
    /// </summary>
    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);

        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
    }

    /// <summary>
    /// The permissions the app asks for.
    /// </summary>
    public enum Permission
    {
        Photos,
        Storage
    }

    /// <summary>
    /// Whether a permission is given.
    /// </summary>
    public enum PermissionStatus
    {
        Denied,
        Granted,
        Unknown
    }
}
