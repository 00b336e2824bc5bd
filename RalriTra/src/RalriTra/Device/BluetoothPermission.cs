using System.Threading.Tasks;
using Android;
using Android.OS;
using Xamarin.Essentials;
using static Xamarin.Essentials.Permissions;

namespace RalriTra.Device
{
#pragma warning disable CA1416 // Validate platform compatibility
    /// <summary>
    /// Bluetooth permission that switches to location permission on Android versions below 12 (API
    /// 31).
    /// </summary>
    public class BluetoothPermission : Permissions.BasePlatformPermission, SharedCore.Device.IBluetoothPermission
    {
        readonly LocationWhenInUse locationPermission = new LocationWhenInUse();

        public override Task<PermissionStatus> CheckStatusAsync()
        {
            // Android versions under 12 require location access for bluetooth, thus we're not request the newer bluetooth-related permissons in these cases.
            if ((int)Build.VERSION.SdkInt < 31)
            {
                return locationPermission.CheckStatusAsync();
            }

            return base.CheckStatusAsync();
        }

        public override Task<PermissionStatus> RequestAsync()
        {
            // Android versions under 12 require location access for bluetooth, thus we're not request the newer bluetooth-related permissons in these cases.
            if ((int)Build.VERSION.SdkInt < 31)
            {
                return locationPermission.RequestAsync();
            }

            return base.RequestAsync();
        }

        public (string androidPermission, bool isRuntime)[] RequiredPermissions
        {
            get
            {
                // Android versions under 12 require location access for bluetooth, thus we're not request the newer bluetooth-related permissons in these cases.
                if ((int)Build.VERSION.SdkInt < 31)
                {
                    return locationPermission.RequiredPermissions;
                }

                // On API 31 and later, scanning, connecting and advertising are all requested
                // together as runtime permissions.
                return new (string name, bool runtime)[]
                {
                    (Manifest.Permission.BluetoothScan, true),
                    (Manifest.Permission.BluetoothConnect, true),
                    (Manifest.Permission.BluetoothAdvertise, true)
                };
            }
        }
#pragma warning restore CA1416 // Validate platform compatibility
    }
}
