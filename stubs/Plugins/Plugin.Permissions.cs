// Stand-in for Plugin.Permissions (the device's permission prompts): every check and request is
// answered with the status that a setting names: CrossPermissions.Status, by default the environment
// variable SALESACADEMY_PERMISSION_STATUS (a PermissionStatus name), else Granted.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Plugin.Permissions.Abstractions;

namespace Plugin.Permissions.Abstractions
{
    public enum Permission { Unknown, Camera, Microphone, Storage }

    public enum PermissionStatus { Denied, Disabled, Granted, Restricted, Unknown }

    public interface IPermissions
    {
        Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission);
        Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions);
        bool OpenAppSettings();
    }
}

namespace Plugin.Permissions
{
    public static class CrossPermissions
    {
        public static PermissionStatus Status { get; set; } =
            Enum.TryParse(Environment.GetEnvironmentVariable("SALESACADEMY_PERMISSION_STATUS"), true, out PermissionStatus status)
                ? status : PermissionStatus.Granted;

        public static IPermissions Current { get; } = new SettingPermissions();

        /// <summary>How many times the app opened its settings screen.</summary>
        public static int AppSettingsOpened { get; internal set; }
    }

    class SettingPermissions : IPermissions
    {
        public Task<PermissionStatus> CheckPermissionStatusAsync(Permission permission) =>
            Task.FromResult(CrossPermissions.Status);

        public Task<Dictionary<Permission, PermissionStatus>> RequestPermissionsAsync(params Permission[] permissions) =>
            Task.FromResult(permissions.Distinct().ToDictionary(p => p, p => CrossPermissions.Status));

        public bool OpenAppSettings()
        {
            CrossPermissions.AppSettingsOpened++;
            return true;
        }
    }
}
