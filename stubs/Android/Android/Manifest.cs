// Stands in for the Android API (Mono.Android): the permission names of Android.Manifest the app
// asks for.
namespace Android
{
    public class Manifest : Java.Lang.Object
    {
        public static class Permission
        {
            public const string BluetoothAdvertise = "android.permission.BLUETOOTH_ADVERTISE";
            public const string BluetoothConnect = "android.permission.BLUETOOTH_CONNECT";
            public const string BluetoothScan = "android.permission.BLUETOOTH_SCAN";
        }
    }
}
