// Stand-in for the Plugin.Permissions package (not served here): it plays the phone's
// storage-permission prompt. Storage starts not granted; a request is answered as a user who taps
// Allow, unless a test sets AllowsOnRequest to false, and later checks see the answer.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission
    {
        Storage
    }

    public enum PermissionStatus
    {
        Unknown,
        Denied,
        Granted
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionPrompt Current { get; set; } = new PermissionPrompt();
    }

    public class PermissionPrompt
    {
        readonly Dictionary<Permission, PermissionStatus> statuses = new Dictionary<Permission, PermissionStatus>();

        /// <summary>
        /// The user's answer to the next request: true taps Allow, false taps Deny.
        /// </summary>
        public bool AllowsOnRequest { get; set; } = true;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            statuses.TryGetValue(permission, out PermissionStatus status);
            return Task.FromResult(status);
        }

        /// <summary>
        /// A rationale is due once the user has denied the permission.
        /// </summary>
        public async Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return await CheckPermissionStatusAsync(permission) == PermissionStatus.Denied;
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (Permission permission in permissions)
            {
                statuses[permission] = AllowsOnRequest ? PermissionStatus.Granted : PermissionStatus.Denied;
                results[permission] = statuses[permission];
            }
            return Task.FromResult(results);
        }
    }
}
