// Stand-in for Plugin.Permissions: each Permission is a set of Android permissions; a check asks the
// activity, a request goes to the device, which asks the person at the screen.
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;
using Xamarin.Essentials;
using AndroidPermission = Android.Content.PM.Permission;

namespace Plugin.Permissions.Abstractions
{
    /// <summary>
    /// Only Unknown, Camera and Storage exist in this stub, while Plugin.Permissions defines many
    /// more kinds, such as Location and Contacts; Unknown has no Android names here, so checking or
    /// requesting it throws KeyNotFoundException.
    /// </summary>
    public enum Permission { Unknown, Camera, Storage }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionsImplementation Current => PermissionsImplementation.Current;
    }

    public class PermissionsImplementation
    {
        public static PermissionsImplementation Current { get; } = new PermissionsImplementation();

        static readonly Dictionary<Permission, string[]> AndroidNames = new Dictionary<Permission, string[]>
        {
            [Permission.Camera] = new[] { "android.permission.CAMERA" },
            [Permission.Storage] = new[] { "android.permission.READ_EXTERNAL_STORAGE", "android.permission.WRITE_EXTERNAL_STORAGE" },
        };

        const int RequestCode = 25;
        TaskCompletionSource<Dictionary<string, AndroidPermission>> pending;

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(AndroidNames[permission].All(n => Platform.CurrentActivity.CheckSelfPermission(n) == AndroidPermission.Granted)
                ? PermissionStatus.Granted : PermissionStatus.Denied);

        public async Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            pending = new TaskCompletionSource<Dictionary<string, AndroidPermission>>();
            Platform.CurrentActivity.RequestPermissions(permissions.SelectMany(p => AndroidNames[p]).ToArray(), RequestCode);
            var results = await pending.Task;
            return permissions.ToDictionary(p => p, p => AndroidNames[p].All(n => results[n] == AndroidPermission.Granted)
                ? PermissionStatus.Granted : PermissionStatus.Denied);
        }

        public void OnRequestPermissionsResult(int requestCode, string[] permissions, AndroidPermission[] grantResults)
        {
            if (requestCode != RequestCode) return;
            pending?.TrySetResult(permissions.Select((p, i) => (p, grantResults[i])).ToDictionary(r => r.p, r => r.Item2));
        }
    }
}
