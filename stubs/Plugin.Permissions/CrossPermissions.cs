// Stand-in for the Plugin.Permissions package: the device's permission settings, answered by the device stand-in.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Camera, Location, Storage }

    public enum PermissionStatus { Denied, Granted, Unknown }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        // Hook set by the device stand-in: the current setting of a permission (default: all granted).
        public static Func<Permission, PermissionStatus> Status { get; set; } = p => PermissionStatus.Granted;

        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();
    }

    public class PermissionsImplementation
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission)
        {
            return Task.FromResult(CrossPermissions.Status(permission));
        }

        // As on Android, an explanation is due once the user has refused the permission.
        public Task<bool> ShouldShowRequestPermissionRationaleAsync(Permission permission)
        {
            return Task.FromResult(CrossPermissions.Status(permission) == PermissionStatus.Denied);
        }

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
                results[p] = CrossPermissions.Status(p);
            return Task.FromResult(results);
        }
    }
}
