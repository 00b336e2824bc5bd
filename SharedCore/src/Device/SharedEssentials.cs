/*
 * Gives shared code access to Xamarin.Essentials features through their interfaces, resolved from
 * the Xamarin.Forms DependencyService rather than the static Essentials classes.
 * RegisterEssentials binds each interface to its standard Essentials implementation. It has to run
 * before any accessor is read; otherwise DependencyService.Get finds nothing and returns null.
 * Callers such as DevicePermissions then fail with a null reference.
 */
using Xamarin.Essentials.Implementation;
using Xamarin.Essentials.Interfaces;
using Xamarin.Forms;

namespace SharedCore.Device
{
    public static class SharedEssentials
    {
        /// <summary>
        /// Each accessor calls DependencyService.Get on every read instead of storing the instance.
        /// With Get's default global fetch target, every read returns the same shared instance.
        /// </summary>
        public static ISecureStorage GetSecureStorage => DependencyService.Get<ISecureStorage>();

        public static IPreferences GetPreferences => DependencyService.Get<IPreferences>();

        public static IConnectivity GetConnectivity => DependencyService.Get<IConnectivity>();

        public static IMainThread GetMainThread => DependencyService.Get<IMainThread>();

        public static IFileSystem GetFileSystem => DependencyService.Get<IFileSystem>();

        public static ITextToSpeech GetTextToSpeech => DependencyService.Get<ITextToSpeech>();

        public static IGyroscope GetGyroscope => DependencyService.Get<IGyroscope>();

        public static IBrowser GetBrowser => DependencyService.Get<IBrowser>();

        public static ILauncher GetLauncher => DependencyService.Get<ILauncher>();

        public static IAppInfo GetAppInfo => DependencyService.Get<IAppInfo>();

        public static IBattery GetBattery => DependencyService.Get<IBattery>();

        /// <summary>
        /// DevicePermissions reads IPermissions through this accessor for its generic check and
        /// request.
        /// </summary>
        public static IPermissions GetPermissions => DependencyService.Get<IPermissions>();

        public static IAccelerometer GetAccelerometer => DependencyService.Get<IAccelerometer>();

        public static IMap GetMap => DependencyService.Get<IMap>();

        public static IVersionTracking GetVersionTracking => DependencyService.Get<IVersionTracking>();

        public static IDeviceInfo GetDeviceInfo => DependencyService.Get<IDeviceInfo>();

        public static IGeocoding GetGeocoding => DependencyService.Get<IGeocoding>();

        /// <summary>
        /// Registers seventeen interfaces, one for each accessor above. Run it during startup,
        /// before DevicePermissions or any other user of these accessors.
        /// </summary>
        public static void RegisterEssentials()
        {
            DependencyService.Register<ISecureStorage, SecureStorageImplementation>();
            DependencyService.Register<IPreferences, PreferencesImplementation>();
            DependencyService.Register<IConnectivity, ConnectivityImplementation>();
            DependencyService.Register<IMainThread, MainThreadImplementation>();
            DependencyService.Register<IFileSystem, FileSystemImplementation>();
            DependencyService.Register<ITextToSpeech, TextToSpeechImplementation>();
            DependencyService.Register<IGyroscope, GyroscopeImplementation>();
            DependencyService.Register<IBrowser, BrowserImplementation>();
            DependencyService.Register<ILauncher, LauncherImplementation>();
            DependencyService.Register<IAppInfo, AppInfoImplementation>();
            DependencyService.Register<IBattery, BatteryImplementation>();
            DependencyService.Register<IPermissions, PermissionsImplementation>();
            DependencyService.Register<IAccelerometer, AccelerometerImplementation>();
            DependencyService.Register<IMap, MapImplementation>();
            DependencyService.Register<IVersionTracking, VersionTrackingImplementation>();
            DependencyService.Register<IDeviceInfo, DeviceInfoImplementation>();
            DependencyService.Register<IGeocoding, GeocodingImplementation>();
        }
    }
}
