/*
 * Starts the Android app: it initializes Xamarin.Forms, registers the platform services and API
 * objects in DependencyService, builds the static core and integration APIs, and loads the shared
 * PIUI application. It then listens for local broadcasts asking to start or stop a service or to
 * move to the back. The static properties give other code access to the same core objects.
 * OnActivityResult completes a pending Bluetooth-discoverable request with whether the user
 * accepted.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.LocalBroadcastManager.Content;
using DalviDex.AssistedLiving.DigitalKey.Lighthouse;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.PersonalAssistance.Server;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDex.Integration.DalsaTra;
using DalviDexPIAndroid.Integration.DalsaTra;
using DalviDexPIAndroid.NativeDependency;
using DalviDexPIUI;
using DalviDexPIUI.NativeDependency;
using Plugin.CurrentActivity;
using RalriTra.Device;
using SharedCore.Device;
using SharedCore.Discovery;
using SharedCore.Identification;
using SharedCore.Localize;
using SharedCore.Logging;
using SharedCore.Logging.Lighthouse;
using SharedCore.Logging.Native;
using SharedCore.Nfc;
using SharedCore.Notifications;
using SharedCore.Server.Interfaces;
using SharedCore.Server.License;
using SharedCore.Sessions.Transports;
using SharedCore.Time;
using SharedUI.Navigation;
using TellaRen;
using Xamarin.Forms;
using Xamarin.Forms.Platform.Android;

namespace DalviDexPIAndroid
{
    [Activity(Label = "DalviDex PI", MainLauncher = true)]
    public class MainActivity : FormsAppCompatActivity
    {
        private const string DEBUG_TAG = "MainActivity";

        /// <summary>
        /// The managed configuration entry (app_restrictions) with the licence server's address.
        /// </summary>
        private const string LICENSE_SERVER_URL = "license_server_url";

        public static RenritoPhoneCoreApi RenritoCore { get; private set; }

        public static IDalsaTraIntegrationApi DalsaTraIntegrationApi { get; private set; }

        /// <summary>
        /// Set to true only at the end of OnCreate, so it stays false if any setup step throws.
        /// </summary>
        public static bool ApplicationCreated { get; private set; }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // Tracks the current activity so that MoveToBack can reach it from static code.
            CrossCurrentActivity.Current.Init(this, savedInstanceState);
            // Forms must be initialized before LoadApplication below.
            Forms.Init(this, savedInstanceState);

            // Types registered with Register are created when they are first requested, not here.
            DependencyService.Register<INavigationService, NavigationService>();
            DependencyService.Register<INativeImplementations, NativeImplementations>();
            DependencyService.Register<SharedCore.ApplicationConfiguration.IApplicationConfiguration, RalriTra.ApplicationConfiguration.ApplicationConfiguration>();
            DependencyService.Register<IUniqueDeviceIdentifier, RalriTra.Identification.NativeUniqueDeviceIdentifier>();
            DependencyService.Register<INativeTime, RalriTra.Time.NativeTime>();
            DependencyService.Register<IBluetoothPermission, BluetoothPermission>();
            DependencyService.Register<ILocalize, RalriTra.Localize.Localize>();
            DependencyService.Register<INativeNotifications, RalriTra.Notifications.NativeNotifications>();
            DependencyService.Register<INativeNfcManager, RalriTra.Nfc.NativeNfcManager>();
            DependencyService.Register<INativeFileLogExtractor, RalriTra.Logging.NativeFileLogExtractor>();
            DependencyService.Register<IRemoteConfigurationService, RalriTra.Server.AndroidRemoteConfigurationService>();
            // By type: the factories need the Bluetooth adapter, which is asked for on first use.
            DependencyService.Register<IDiscovererFactory, RalriTra.Discovery.NativeDiscovererFactory>();
            DependencyService.Register<ISessionTransportFactory, RalriTra.Transports.NativeTransportFactory>();
            DependencyService.Register<IXOnePINativeHelpers, DalviDexPINativeHelpers>();

            // RegisterSingleton stores these instances now, so every later lookup gets the same
            // object.
            DependencyService.RegisterSingleton<IAssistedLivingApi>(new AssistedLivingApi());
            DependencyService.RegisterSingleton<IDigitalKeyApi>(new DigitalKeyApi());
            DependencyService.RegisterSingleton<ITimeAndAttendanceApi>(new TimeAndAttendanceApi());
            DependencyService.RegisterSingleton<IPersonalAssistanceApi>(new PersonalAssistanceApi());
            DependencyService.Register<ILightHouseDriveApi, LightHouseDriveApi>();
            DependencyService.Register<ILightHouseConnector, LightHouseConnector>();
            // Reads the app's managed configuration. A key that isn't set gives null, so the
            // licence API receives an empty string instead.
            var restrictions = ((RestrictionsManager)GetSystemService(RestrictionsService)).ApplicationRestrictions;
            DependencyService.RegisterSingleton<ILicenseApi>(new LicenseApi(restrictions.GetString(LICENSE_SERVER_URL) ?? string.Empty));

            // The app's version string is passed to the core, and the same core object is handed
            // to PIUI.
            RenritoCore = new RenritoPhoneCoreApi(new Xamarin.Essentials.Implementation.AppInfoImplementation().VersionString);
            DalsaTraIntegrationApi = new DalviDex.Integration.DalsaTra.DalsaTraIntegrationApi(new DalsaTraIntegrationTransport());
            // Runs after every registration and static property above is set, so the app can
            // resolve them as soon as it starts.
            LoadApplication(new PIUI(RenritoCore));

            // One receiver handles all three actions. LocalBroadcastManager delivers only
            // broadcasts sent within this process.
            var filter = new IntentFilter(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_START);
            filter.AddAction(DalviDexBroadcastReceiverContract.REQUEST_SERVICE_STOP);
            filter.AddAction(DalviDexBroadcastReceiverContract.REQUEST_MOVE_TO_BACK);
            LocalBroadcastManager.GetInstance(this).RegisterReceiver(new DalviDexPILocalBroadcastReceiver(), filter);

            // Marks setup as finished.
            ApplicationCreated = true;
        }

        public static void MoveToBack()
        {
            // Does nothing when no activity is tracked. MoveTaskToBack(true) sends the whole task
            // to the back, even if this activity is not its root.
            CrossCurrentActivity.Current.Activity?.MoveTaskToBack(true);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // The request code is cast to the enum only for the log message. A code the enum
            // doesn't define prints as its number.
            Logger.Info(DEBUG_TAG, $"Activity result {(NativeImplementations.IntentRequestCodes)requestCode}: {resultCode}");

            // Only the discoverable request is awaited; the overlay settings and the uninstall of
            // the old app are checked again where they are needed.
            if (requestCode == (int)NativeImplementations.IntentRequestCodes.EnableBluetoothDiscoverable)
            {
                // Completes with true unless the user cancelled. TrySetResult doesn't throw if the
                // task is already done, and ?. skips the call when nothing is waiting.
                NativeImplementations.WaitForEnableBluetoothDiscoverableResponse?.TrySetResult(resultCode != Result.Canceled);
            }
        }
    }
}
