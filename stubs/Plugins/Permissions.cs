// Stand-in for the Plugin.Permissions package: the phone's permissions and the user's answer when one is asked for, which a test or the example sets.
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Location, Storage }

    public enum PermissionStatus { Unknown, Denied, Granted }
}

namespace Plugin.Permissions
{
    public class CrossPermissions
    {
        public static CrossPermissions Current { get; set; } = new CrossPermissions();

        // What the phone holds now (missing: Unknown).
        public Dictionary<Permission, PermissionStatus> Status { get; } = new Dictionary<Permission, PermissionStatus>();

        // What the user answers when asked (missing: Granted).
        public Dictionary<Permission, PermissionStatus> Answers { get; } = new Dictionary<Permission, PermissionStatus>();

        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(Status.TryGetValue(permission, out var s) ? s : PermissionStatus.Unknown);

        // The user is asked only for what is not granted yet.
        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions)
        {
            var results = new Dictionary<Permission, PermissionStatus>();
            foreach (var p in permissions)
            {
                if (!Status.TryGetValue(p, out var s) || s != PermissionStatus.Granted)
                    Status[p] = Answers.TryGetValue(p, out var a) ? a : PermissionStatus.Granted;
                results[p] = Status[p];
            }
            return Task.FromResult(results);
        }

        internal bool Pedir(Permission permission) => RequestPermissionsAsync(permission).Result[permission] == PermissionStatus.Granted;
    }
}
