/*
 * Checks a device permission and, if it isn't granted, asks the user once. The generic method uses
 * the Xamarin.Essentials permission service for a given permission type; the Bluetooth method uses
 * a platform IBluetoothPermission resolved from DependencyService. Both follow the same flow: if
 * the status is still not Granted after the request, it is either returned (when
 * failWithoutException is true) or turned into a SharedCoreException with
 * DevicePermissionsNotGranted. The generic method needs SharedEssentials.RegisterEssentials to
 * have registered IPermissions first.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using Xamarin.Essentials;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;
using Permissions = Xamarin.Essentials.Permissions;

namespace SharedCore.Device
{
    /// <summary>
    /// Shared implementation to check and request permissions with Xamarin.Essentials framework. 
    /// </summary>
    public static class DevicePermissions
    {
        private const string DEBUG_TAG = nameof(DevicePermissions);

        /// <summary>
        /// T is an Essentials permission type such as Permissions.LocationWhenInUse. The status is
        /// checked before requesting, so a permission that is already granted never prompts.
        /// </summary>
        public static async Task<PermissionStatus> CheckAndRequestPermissionAsync<T>(bool failWithoutException = false)
            where T : Permissions.BasePermission, new()
        {
            PermissionStatus status = await SharedEssentials.GetPermissions.CheckStatusAsync<T>();

            if (status != PermissionStatus.Granted)
            {
                Logger.Info(DEBUG_TAG, $"No permision to use {typeof(T)} asking user for permission.");
                // Only the status after this single request decides the outcome; Denied,
                // Restricted or any other non-Granted value counts as refused.
                status = await SharedEssentials.GetPermissions.RequestAsync<T>();

                if (status != PermissionStatus.Granted)
                {
                    Logger.Warn(DEBUG_TAG, $"Permision to use {typeof(T)} was denied by user, now or earlier");

                    if (failWithoutException)
                    {
                        return status;
                    }
                    else
                    {
                        throw new SharedCoreException(SharedCoreErrorCode.DevicePermissionsNotGranted);
                    }
                }
            }

            return status;
        }

        public static async Task<PermissionStatus> CheckAndRequestBluetoothPermissionAsync(bool failWithoutException = false)
        {
            Logger.Info(DEBUG_TAG, "Checking for bluetooth permissions");
            // The Bluetooth permission is resolved per platform through DependencyService, so a
            // platform project has to register an IBluetoothPermission implementation.
            var permission = DependencyService.Get<IBluetoothPermission>();
            PermissionStatus status = await permission.CheckStatusAsync();

            if (status != PermissionStatus.Granted)
            {
                Logger.Info(DEBUG_TAG, $"No permision to use {permission.GetType()} asking user for permission.");
                status = await permission.RequestAsync();

                if (status != PermissionStatus.Granted)
                {
                    Logger.Warn(DEBUG_TAG, $"Permision to use {permission.GetType()} was denied by user, now or earlier");
                    
                    if (failWithoutException)
                    {
                        return status;
                    }
                    else
                    {
                        throw new SharedCoreException(SharedCoreErrorCode.DevicePermissionsNotGranted);
                    }
                }
            }

            // Reached only when the status is Granted, either from the first check or from the
            // request.
            Logger.Info(DEBUG_TAG, "Bluetooth permissions granted");
            return status;
        }
    }
}
