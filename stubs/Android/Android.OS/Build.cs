// Stands in for the Android API (Mono.Android): Android.OS.Build and Build.VERSION, describing the
// system this stand-in plays (Android 13, API level 33) on this machine.
using System.Runtime.InteropServices;

namespace Android.OS
{
    public enum BuildVersionCodes
    {
        Lollipop = 21,
        M = 23,
        O = 26,
        Q = 29,
        Tiramisu = 33
    }

    public class Build : Java.Lang.Object
    {
        /// <summary>
        /// The device's name: this machine's.
        /// </summary>
        public static string Device => global::System.Environment.MachineName.ToLowerInvariant();

        /// <summary>
        /// The build's label: the runtime it runs on.
        /// </summary>
        public static string Id => RuntimeInformation.FrameworkDescription;

        public class VERSION : Java.Lang.Object
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.Tiramisu;

            public static string Release => "13";

            /// <summary>
            /// The base system: this machine's operating system.
            /// </summary>
            public static string BaseOs => RuntimeInformation.OSDescription;

            public static string Incremental => global::System.Environment.OSVersion.Version.ToString();

            public static string SecurityPatch => string.Empty;
        }
    }
}
