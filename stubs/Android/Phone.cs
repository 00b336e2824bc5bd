// Stands in for the phone the Android stand-in plays: what a real phone takes from its hardware, its
// system image and its owner (package name, language, Bluetooth address and whether the app may
// read it, installer, managed configuration, overlay permission, the app's assets and resources),
// settable by the host, and the end of the app's process (Java.Lang.JavaSystem.Exit).
// Its NFC reader: on or off (NfcEnabled), and a tag held to the phone (HoldNfcTag). Its store app
// (StorePackageName), which tells the pages it opens (StoreOpened).
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace Stubs.Android
{
    public static class Phone
    {
        /// <summary>
        /// The app's package name; by default the package of the code's own receiver names.
        /// </summary>
        public static string PackageName { get; set; } = "se.renrito.phone";

        /// <summary>
        /// The folder AssetManager.Open reads the app's assets from.
        /// </summary>
        public static string AssetsFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Assets");

        /// <summary>
        /// The app's Android resources (res/): xml/*.xml, values/strings.xml and values/public.xml
        /// (fixed resource ids).
        /// </summary>
        public static string ResourcesFolder { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The phone's Bluetooth address; by default one made from the machine's name.
        /// </summary>
        public static string BluetoothAddress { get; set; } = MakeBluetoothAddress();

        /// <summary>
        /// Whether the phone keeps its Bluetooth address from the app, as Android keeps it from
        /// apps without the system's permission: the secure setting bluetooth_address is then not
        /// there. The devices the phone connects to still see the address.
        /// </summary>
        public static bool BluetoothAddressHidden { get; set; }

        public static bool BluetoothEnabled { get; set; } = true;

        /// <summary>
        /// The phone's language and region in Java's form ("sv_SE"); by default this machine's.
        /// </summary>
        public static string Locale { get; set; } = string.IsNullOrEmpty(CultureInfo.CurrentUICulture.Name) ? "en_US" : CultureInfo.CurrentUICulture.Name.Replace('-', '_');

        /// <summary>
        /// Whether the user let the app draw over other apps (SYSTEM_ALERT_WINDOW).
        /// </summary>
        public static bool CanDrawOverlays { get; set; } = true;

        /// <summary>
        /// The package that installed the app; null when it was installed by hand.
        /// </summary>
        public static string InstallerPackageName { get; set; }

        /// <summary>
        /// The managed configuration a device management app pushed to the app.
        /// </summary>
        public static global::Android.OS.Bundle ApplicationRestrictions { get; set; } = new global::Android.OS.Bundle();

        /// <summary>
        /// The store app on the phone; it opens the market: pages of VIEW intents.
        /// </summary>
        public const string StorePackageName = "com.android.vending";

        /// <summary>
        /// Raised when the store app opens a page, with its address (market://details?id=...).
        /// </summary>
        public static event Action<string> StoreOpened;

        public static bool NfcEnabled { get; set; } = true;

        /// <summary>
        /// Holds an NFC tag to the phone: an NFC-A tag with the id (hex digits) and an NDEF text
        /// record. True when the app read it (an activity was reading tags in reader mode).
        /// </summary>
        public static bool HoldNfcTag(string id, string text)
        {
            return global::Android.Nfc.NfcAdapter.Hold(Convert.FromHexString(id), text);
        }

        /// <summary>
        /// Raised when the app ends its process (JavaSystem.Exit), with the exit status; the call then
        /// throws ProcessExitException so that nothing after it runs.
        /// </summary>
        public static event Action<int> Exited;

        internal static void OpenStore(string page)
        {
            StoreOpened?.Invoke(page);
        }

        internal static void Exit(int status)
        {
            Exited?.Invoke(status);
            throw new ProcessExitException(status);
        }

        static string MakeBluetoothAddress()
        {
            using (var sha = SHA256.Create())
            {
                var hash = sha.ComputeHash(Encoding.UTF8.GetBytes(Environment.MachineName + "/bluetooth"));
                return string.Join(":", hash.Take(6).Select(b => b.ToString("X2")));
            }
        }
    }

    /// <summary>
    /// Thrown by JavaSystem.Exit: the app's process has ended.
    /// </summary>
    public class ProcessExitException : Exception
    {
        public ProcessExitException(int status) : base($"The app's process exited with status {status}")
        {
            Status = status;
        }

        public int Status { get; }
    }
}
