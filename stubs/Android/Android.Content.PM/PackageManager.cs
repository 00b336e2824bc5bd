// Stands in for the Android API (Mono.Android): Android.Content.PM.PackageManager for this phone:
// it has Bluetooth and Bluetooth LE (reaching the simulated devices) and NFC, the app was installed by
// Stubs.Android.Phone.InstallerPackageName, and its broadcast receivers are those its manifest
// declares.
using System.Collections.Generic;
using System.Linq;

namespace Android.Content.PM
{
    public sealed class PackageManager : Java.Lang.Object
    {
        public const string FeatureBluetooth = "android.hardware.bluetooth";
        public const string FeatureBluetoothLe = "android.hardware.bluetooth_le";
        public const string FeatureNfc = "android.hardware.nfc";

        internal static readonly PackageManager Current = new PackageManager();

        PackageManager()
        {
        }

        public bool HasSystemFeature(string name)
        {
            // Any other feature name answers false here.
            return name == FeatureBluetooth || name == FeatureBluetoothLe || name == FeatureNfc;
        }

        public InstallSourceInfo GetInstallSourceInfo(string packageName)
        {
            return new InstallSourceInfo(GetInstallerPackageName(packageName));
        }

        /// <summary>
        /// An unknown package throws System.ArgumentException here, where Android's call throws
        /// IllegalArgumentException. GetInstallSourceInfo goes through this check too.
        /// </summary>
        public string GetInstallerPackageName(string packageName)
        {
            if (packageName != global::Stubs.Android.Phone.PackageName)
            {
                throw new System.ArgumentException("Unknown package: " + packageName);
            }
            return global::Stubs.Android.Phone.InstallerPackageName;
        }

        /// <summary>
        /// The flags are ignored here, while Android uses them to filter and shape the results.
        /// </summary>
        public IList<ResolveInfo> QueryBroadcastReceivers(Intent intent, int flags)
        {
            return Components.ManifestReceivers(intent)
                .Select(receiver => new ResolveInfo(new ActivityInfo(Components.NameOf(receiver.Type), new ApplicationInfo(global::Stubs.Android.Phone.PackageName))))
                .ToList();
        }
    }

    public sealed class InstallSourceInfo : Java.Lang.Object
    {
        internal InstallSourceInfo(string installingPackageName)
        {
            InstallingPackageName = installingPackageName;
        }

        public string InstallingPackageName { get; }
    }

    public class ResolveInfo : Java.Lang.Object
    {
        internal ResolveInfo(ActivityInfo activityInfo)
        {
            ActivityInfo = activityInfo;
        }

        public ActivityInfo ActivityInfo { get; }
    }

    public class ActivityInfo : Java.Lang.Object
    {
        internal ActivityInfo(string name, ApplicationInfo applicationInfo)
        {
            Name = name;
            ApplicationInfo = applicationInfo;
        }

        public string Name { get; }

        public ApplicationInfo ApplicationInfo { get; }
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal ApplicationInfo(string packageName)
        {
            PackageName = packageName;
        }

        public string PackageName { get; }
    }
}
