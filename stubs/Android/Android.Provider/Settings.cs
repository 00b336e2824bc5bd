// Stands in for the Android API (Mono.Android): Android.Provider.Settings: the system settings
// (Global, Secure, System) with this phone's values (automatic time and time zone on, kept in
// memory and changed with PutInt; its ANDROID_ID made from the machine, the user and the package;
// its Bluetooth address, not there while the phone hides it); and the overlay permission
// (Stubs.Android.Phone.CanDrawOverlays).
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Android.Content;

namespace Android.Provider
{
    public class Settings : Java.Lang.Object
    {
        public const string ActionManageOverlayPermission = "android.settings.action.MANAGE_OVERLAY_PERMISSION";

        public static bool CanDrawOverlays(Context context)
        {
            return global::Stubs.Android.Phone.CanDrawOverlays;
        }

        public class Global : Java.Lang.Object
        {
            public const string AutoTime = "auto_time";
            public const string AutoTimeZone = "auto_time_zone";

            internal static readonly Dictionary<string, string> Values = new Dictionary<string, string>
            {
                [AutoTime] = "1",
                [AutoTimeZone] = "1"
            };

            /// <summary>
            /// A setting that is not there throws, as Android's SettingNotFoundException.
            /// </summary>
            public static int GetInt(ContentResolver cr, string name)
            {
                return ReadInt(Values, name);
            }

            public static bool PutInt(ContentResolver cr, string name, int value)
            {
                return Write(Values, name, value.ToString());
            }
        }

        public class Secure : Java.Lang.Object
        {
            public const string AndroidId = "android_id";
            const string BluetoothAddress = "bluetooth_address";

            /// <summary>
            /// The setting, null when it is not there.
            /// </summary>
            public static string GetString(ContentResolver resolver, string name)
            {
                switch (name)
                {
                    case AndroidId:
                        return MakeAndroidId();
                    case BluetoothAddress:
                        return global::Stubs.Android.Phone.BluetoothAddressHidden ? null : global::Stubs.Android.Phone.BluetoothAddress;
                    default:
                        return null;
                }
            }

            static string MakeAndroidId()
            {
                using (var sha = SHA256.Create())
                {
                    var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(global::System.Environment.MachineName + "/" + global::System.Environment.UserName + "/" + global::Stubs.Android.Phone.PackageName));
                    return string.Concat(hash.Take(8).Select(b => b.ToString("x2")));
                }
            }
        }

        /// <summary>
        /// The time settings moved to Global (API 17); reading them here reads Global's.
        /// </summary>
        public class System : Java.Lang.Object
        {
            public static int GetInt(ContentResolver cr, string name)
            {
                return ReadInt(Global.Values, name);
            }
        }

        static int ReadInt(Dictionary<string, string> values, string name)
        {
            lock (values)
            {
                if (values.TryGetValue(name, out var value) && int.TryParse(value, out var number))
                {
                    return number;
                }
            }
            throw new KeyNotFoundException(name);
        }

        static bool Write(Dictionary<string, string> values, string name, string value)
        {
            lock (values)
            {
                values[name] = value;
            }
            return true;
        }
    }
}
