// Stands in for the Android build of Xamarin.Essentials' permission check (BasePlatformPermission),
// which RalriTra's BluetoothPermission builds on and the served netstandard build does not have (it
// throws): on this phone the user has granted the Bluetooth permissions the app asks for. The host
// puts it in the place of the app's BluetoothPermission once the app has started.
using System.Threading.Tasks;
using SharedCore.Device;
using Xamarin.Essentials;

namespace Stubs.Host
{
    public sealed class BluetoothPermissionGranted : IBluetoothPermission
    {
        public Task<PermissionStatus> CheckStatusAsync() => Task.FromResult(PermissionStatus.Granted);

        public Task<PermissionStatus> RequestAsync() => Task.FromResult(PermissionStatus.Granted);
    }
}
