// Stands in for the Xamarin.Essentials.Implementation classes of the Xamarin.Essentials.Interfaces
// package (not served) for what the device tells about itself: app info, version tracking, device
// info, battery, connectivity and permissions, read from this machine. The served
// Xamarin.Essentials statics throw on net10.0, so nothing here forwards to them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Reflection;
using System.Threading.Tasks;
using Xamarin.Essentials.Interfaces;

namespace Xamarin.Essentials.Implementation
{
    /// <summary>
    /// The app's package is that of the phone's Android app, as on Android; the app is the entry
    /// assembly of the process: its version is the app version (three parts) and build (fourth part).
    /// </summary>
    public class AppInfoImplementation : IAppInfo
    {
        private static Assembly AppAssembly => Assembly.GetEntryAssembly() ?? typeof(AppInfoImplementation).Assembly;

        public string PackageName => global::Stubs.Android.Phone.PackageName;

        public string VersionString
        {
            get
            {
                var version = AppAssembly.GetName().Version ?? new Version(1, 0, 0, 0);
                return $"{version.Major}.{version.Minor}.{Math.Max(version.Build, 0)}";
            }
        }

        public string BuildString => Math.Max((AppAssembly.GetName().Version ?? new Version(1, 0, 0, 0)).Revision, 0).ToString();

        /// <summary>
        /// A headless machine has no system theme.
        /// </summary>
        public AppTheme RequestedTheme => AppTheme.Unspecified;
    }

    /// <summary>
    /// Keeps the trail of versions and builds started on this machine in preferences, once per
    /// process, as Xamarin.Essentials does.
    /// </summary>
    public class VersionTrackingImplementation : IVersionTracking
    {
        private const string SharedName = "xamarin.essentials.versiontracking";
        private const string VersionsKey = "VersionTracking.Versions";
        private const string BuildsKey = "VersionTracking.Builds";

        private static readonly Lazy<VersionTrail> Trail = new Lazy<VersionTrail>(() => new VersionTrail());

        private class VersionTrail
        {
            public VersionTrail()
            {
                var appInfo = new AppInfoImplementation();
                var preferences = new PreferencesImplementation();
                CurrentVersion = appInfo.VersionString;
                CurrentBuild = appInfo.BuildString;

                Versions = Read(preferences, VersionsKey);
                Builds = Read(preferences, BuildsKey);
                IsFirstLaunchForCurrentBuild = !Versions.Contains(CurrentVersion) || !Builds.Contains(CurrentBuild);

                Append(preferences, VersionsKey, Versions, CurrentVersion);
                Append(preferences, BuildsKey, Builds, CurrentBuild);
            }

            public string CurrentVersion { get; }
            public string CurrentBuild { get; }
            public List<string> Versions { get; }
            public List<string> Builds { get; }
            public bool IsFirstLaunchForCurrentBuild { get; }

            private static List<string> Read(PreferencesImplementation preferences, string key)
            {
                return preferences.Get(key, string.Empty, SharedName).Split('|', StringSplitOptions.RemoveEmptyEntries).ToList();
            }

            private static void Append(PreferencesImplementation preferences, string key, List<string> trail, string value)
            {
                if (!trail.Contains(value))
                {
                    trail.Add(value);
                    preferences.Set(key, string.Join("|", trail), SharedName);
                }
            }

            public static string Previous(List<string> trail, string current)
            {
                var index = trail.IndexOf(current);
                return index > 0 ? trail[index - 1] : null;
            }
        }

        public bool IsFirstLaunchForCurrentBuild => Trail.Value.IsFirstLaunchForCurrentBuild;

        public string CurrentVersion => Trail.Value.CurrentVersion;

        public string CurrentBuild => Trail.Value.CurrentBuild;

        public string PreviousVersion => VersionTrail.Previous(Trail.Value.Versions, CurrentVersion);

        public string PreviousBuild => VersionTrail.Previous(Trail.Value.Builds, CurrentBuild);
    }

    public class DeviceInfoImplementation : IDeviceInfo
    {
        private static string ReadDmi(string name)
        {
            var file = Path.Combine("/sys/devices/virtual/dmi/id", name);

            try
            {
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Xamarin.Essentials on Android gives the phone's build model and maker. Here both come
        /// from the machine's DMI files, falling back to the host name and "Unknown", and the
        /// version is the host OS version rather than Android's release.
        /// </summary>
        public string Model => ReadDmi("product_name") ?? Environment.MachineName;

        public string Manufacturer => ReadDmi("sys_vendor") ?? "Unknown";

        public string VersionString => Environment.OSVersion.Version.ToString();

        /// <summary>
        /// This machine plays a real phone (Virtual means an emulator, which the code treats as
        /// having no Bluetooth).
        /// </summary>
        public DeviceType DeviceType => DeviceType.Physical;
    }

    /// <summary>
    /// Reads the first battery of /sys/class/power_supply; a machine without one runs on mains.
    /// </summary>
    public class BatteryImplementation : IBattery
    {
        private const string PowerSupplyFolder = "/sys/class/power_supply";

        private static string FindBattery()
        {
            if (!Directory.Exists(PowerSupplyFolder))
            {
                return null;
            }

            return Directory.GetDirectories(PowerSupplyFolder)
                .FirstOrDefault(x => ReadValue(x, "type") == "Battery" && ReadValue(x, "capacity") != null);
        }

        private static string ReadValue(string folder, string name)
        {
            try
            {
                var file = Path.Combine(folder, name);
                return File.Exists(file) ? File.ReadAllText(file).Trim() : null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public double ChargeLevel
        {
            get
            {
                var battery = FindBattery();
                return battery != null && int.TryParse(ReadValue(battery, "capacity"), out var capacity) ? capacity / 100.0 : 1.0;
            }
        }

        /// <summary>
        /// The library can also report Usb, Wireless and Unknown, but only AC and Battery come back
        /// here. Any status other than Discharging, including a missing status file, reads as AC.
        /// </summary>
        public BatteryPowerSource PowerSource
        {
            get
            {
                var battery = FindBattery();

                if (battery == null)
                {
                    return BatteryPowerSource.AC;
                }

                return ReadValue(battery, "status") == "Discharging" ? BatteryPowerSource.Battery : BatteryPowerSource.AC;
            }
        }
    }

    /// <summary>
    /// Network access from the network interfaces of this machine: a non-loopback interface that
    /// is up with an address counts as internet, loopback alone as local.
    /// </summary>
    public class ConnectivityImplementation : IConnectivity
    {
        private EventHandler<ConnectivityChangedEventArgs> connectivityChanged;

        private static IEnumerable<NetworkInterface> UpInterfaces()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up || x.NetworkInterfaceType == NetworkInterfaceType.Loopback);
        }

        private static bool HasAddress(NetworkInterface networkInterface)
        {
            return networkInterface.GetIPProperties().UnicastAddresses.Any();
        }

        /// <summary>
        /// The library asks the system whether a network really reaches the internet. Here any
        /// non-loopback interface with an address gives Internet, even on a LAN with no way out,
        /// and ConstrainedInternet and Unknown are never returned.
        /// </summary>
        public NetworkAccess NetworkAccess
        {
            get
            {
                var interfaces = UpInterfaces().Where(HasAddress).ToList();

                if (interfaces.Any(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback))
                {
                    return NetworkAccess.Internet;
                }

                return interfaces.Any() ? NetworkAccess.Local : NetworkAccess.None;
            }
        }

        /// <summary>
        /// Bluetooth, which the library can list, never appears here, and Distinct lists each kind
        /// once: two wired interfaces give a single Ethernet.
        /// </summary>
        public IEnumerable<ConnectionProfile> ConnectionProfiles
        {
            get
            {
                return UpInterfaces()
                    .Where(x => x.NetworkInterfaceType != NetworkInterfaceType.Loopback && HasAddress(x))
                    .Select(x => x.NetworkInterfaceType switch
                    {
                        NetworkInterfaceType.Wireless80211 => ConnectionProfile.WiFi,
                        NetworkInterfaceType.Ethernet or NetworkInterfaceType.GigabitEthernet or NetworkInterfaceType.FastEthernetT => ConnectionProfile.Ethernet,
                        NetworkInterfaceType.Wwanpp or NetworkInterfaceType.Wwanpp2 or NetworkInterfaceType.Ppp => ConnectionProfile.Cellular,
                        _ => ConnectionProfile.Unknown
                    })
                    .Distinct()
                    .ToList();
            }
        }

        /// <summary>
        /// The library raises this only when the access or the profiles differ from before. Here
        /// every address change on the machine raises it, so the same values can arrive more than
        /// once.
        /// </summary>
        public event EventHandler<ConnectivityChangedEventArgs> ConnectivityChanged
        {
            add
            {
                if (connectivityChanged == null)
                {
                    NetworkChange.NetworkAddressChanged += OnNetworkAddressChanged;
                }

                connectivityChanged += value;
            }
            remove
            {
                connectivityChanged -= value;

                if (connectivityChanged == null)
                {
                    NetworkChange.NetworkAddressChanged -= OnNetworkAddressChanged;
                }
            }
        }

        private void OnNetworkAddressChanged(object sender, EventArgs e)
        {
            connectivityChanged?.Invoke(this, new ConnectivityChangedEventArgs(NetworkAccess, ConnectionProfiles));
        }
    }

    /// <summary>
    /// Asks the permission itself; the permissions of Xamarin.Essentials have no implementation on
    /// net10.0, and a process on this machine holds them without asking.
    /// </summary>
    public class PermissionsImplementation : IPermissions
    {
        public async Task<PermissionStatus> CheckStatusAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                return await new TPermission().CheckStatusAsync();
            }
            catch (NotImplementedInReferenceAssemblyException)
            {
                return PermissionStatus.Granted;
            }
        }

        public async Task<PermissionStatus> RequestAsync<TPermission>() where TPermission : Permissions.BasePermission, new()
        {
            try
            {
                return await new TPermission().RequestAsync();
            }
            catch (NotImplementedInReferenceAssemblyException)
            {
                return PermissionStatus.Granted;
            }
        }
    }
}
