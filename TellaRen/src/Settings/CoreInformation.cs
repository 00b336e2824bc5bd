/*
 * Gathers values for display into one object: login state from the authorization service, stored
 * core settings, the server connection's name, version and heartbeat, and device checks for NFC,
 * Bluetooth and the installer. The host builds it through the internal constructor and hands in
 * every dependency, and only the application configuration is looked up separately. Properties
 * then read through to those services on each access, so nothing is cached here and two reads of
 * the same property can differ. Only DarkSide and DisableAllServerCommunication can be written
 * from outside: the first holds its own value, and the second forwards to the connection status
 * manager.
 */
using System;
using System.Diagnostics;
using System.Reflection;

using SharedCore.ApplicationConfiguration;
using SharedCore.Device;
using SharedCore.NFC;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Settings.Model;

using Xamarin.Forms;

using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.Settings;


namespace TellaRen.Settings
{
    /// <summary>
    /// Read-only view over core settings, login state, server connection and device capabilities,
    /// gathered for the UI layer. Most getters read through to their source on every access, so
    /// values are not snapshots.
    /// </summary>
    public class CoreInformation
    {
        /// <summary>
        /// These references are held only to answer the getters below and are never replaced after
        /// construction.
        /// </summary>
        private readonly ISettingsManager settingsManager;
        private readonly ServerConnection serverConnection;
        private readonly IConnectionStatusManager connectionStatusManager;
        private readonly INativeImplementations nativeImplementations;
        private readonly IAssistedLivingAuthorization resourceAuthorization;
        private readonly DalviDexSupportedFeaturesManager supportedFeaturesManager;
        private readonly NfcManager nfcManager;

        /// <summary>
        /// Tag passed to the debug logger so that the CacheExpirationDate trace lines can be picked
        /// out.
        /// </summary>
        private readonly string DEBUG_TAG = "CoreInformation";

        /// <summary>
        /// All dependencies are injected except the application configuration, which is resolved
        /// from the Xamarin.Forms DependencyService at construction time.
        /// </summary>
        internal CoreInformation(string appVersion, IAssistedLivingAuthorization authorization, ISettingsManager settings, ServerConnection server, INativeImplementations native,
            IConnectionStatusManager connectionStatus, NfcManager nfc, DalviDexSupportedFeaturesManager supportedFeatures)
        {
            AppVersion = appVersion;
            settingsManager = settings;
            serverConnection = server;
            nativeImplementations = native;
            connectionStatusManager = connectionStatus;
            nfcManager = nfc;
            supportedFeaturesManager = supportedFeatures;
            resourceAuthorization = authorization;

            // Resolved once at construction, so an implementation registered with the
            // DependencyService later is not seen through AppConfig.
            AppConfig = DependencyService.Get<IApplicationConfiguration>();
        }

        /// <summary>
        /// Returns an empty string rather than null when nobody is authorized, so callers can bind
        /// it directly.
        /// </summary>
        public string LoggedinResource
        {
            get
            {
                if (resourceAuthorization.IsAuthorized)
                    return resourceAuthorization.CurrentLoggedInResourceName;
                return String.Empty;
            }
        }

        /// <summary>
        /// Uses the same authorization check as LoggedinResource, giving the current user id or an
        /// empty string.
        /// </summary>
        public string LoggedInResourceId
        {
            get
            {
                if (resourceAuthorization.IsAuthorized)
                    return resourceAuthorization.CurrentUserId;
                return string.Empty;
            }
        }

        /// <summary>
        /// Gives the active organization name while authorized and an empty string otherwise,
        /// following the same pattern.
        /// </summary>
        public string Organization
        {
            get
            {
                if (resourceAuthorization.IsAuthorized)
                    return resourceAuthorization.ActiveOrganizationName;
                return string.Empty;
            }
        }

        public IApplicationConfiguration AppConfig { get; private set; }

        /// <summary>
        /// Set once from the constructor argument and never changed afterwards.
        /// </summary>
        public string AppVersion { get; private set; }

        /// <summary>
        /// Version of the assembly that contains this class, which can differ from the AppVersion
        /// passed in by the host app.
        /// </summary>
        public string CoreVersion
        {
            get
            {
                Assembly assembly = typeof(CoreInformation).GetTypeInfo().Assembly;
                AssemblyName name = new AssemblyName(assembly.FullName);
                return name.Version.ToString();
            }
        }

        /// <summary>
        /// True exactly when the authorization service reports a login, which is the same flag the
        /// three name getters above check.
        /// </summary>
        public bool LoginCompleted { get { return resourceAuthorization.IsAuthorized; } }

        /// <summary>
        /// Read from the settings store on each access, so a changed setting shows up on the next
        /// read.
        /// </summary>
        public int ScreenLockTime { get { return settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.LockScreenDelay); } }

        public string CustomerName { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.CustomerName); } }

        public string RegisteredPhoneName { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceName); } }

        public string RegisteredPhoneNumber { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.PhoneNumber); } }

        [Obsolete("Will soon be removed")]
        public string UsedLicenseKey { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.LicenseKey); } }

        public string DeviceId { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.DeviceId); } }

        public SystemLockProtocols SystemLockProtocol { get { return settingsManager.GetCoreSetting<SystemLockProtocols>(AssistedLivingSettingTypes.SystemLockProtocolType); } }

        public string Identifier { get { return settingsManager.GetCoreSetting<string>(SharedSettingTypes.Identifier); } }

        public string BluetoothAddress { get { return settingsManager.GetCoreSetting<string>(AssistedLivingSettingTypes.DeviceBluetoothAddress); } }

        // DateTime Utc
        public DateTime CacheExpirationDate
        {
            get
            {
                // This duration is added as minutes below, so it is treated as a count of minutes.
                int cacheValid = settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.CacheDuration);
                SharedCore.Logging.Logger.Debug(DEBUG_TAG, string.Format("Cache valid duration {0}", cacheValid));
                // A duration of zero means the cache has no expiry time to compute.
                if (cacheValid != 0)
                {
                    DateTime latestDataSyncTime = settingsManager.GetCoreSetting<DateTime>(AssistedLivingSettingTypes.DataSyncedTime);
                    SharedCore.Logging.Logger.Debug(DEBUG_TAG, string.Format("Latest data Utc sync time {0}", latestDataSyncTime));
                    // A sync time that was never set (DateTime.MinValue) yields MinValue instead
                    // of having minutes added to it.
                    if (latestDataSyncTime == DateTime.MinValue)
                        return DateTime.MinValue;
                    // For example, a sync at 10:00 UTC with a duration of 30 gives a cache that is
                    // valid until 10:30 UTC.
                    DateTime cacheValidTo = latestDataSyncTime.AddMinutes(cacheValid);
                    SharedCore.Logging.Logger.Debug(DEBUG_TAG, string.Format("CacheValidTo Utc: {0}", cacheValidTo));
                    return cacheValidTo;
                }

                // With a zero duration the result is DateTime.MinValue passed through
                // ToUniversalTime.
                return DateTime.MinValue.ToUniversalTime();
            }
        }

        /// <summary>
        /// The sync time is stored as UTC and converted to local time for display here, while
        /// CacheExpirationDate stays in UTC.
        /// </summary>
        public DateTime LastDataSynchronizationTime
        {
            get
            {
                return settingsManager.GetCoreSetting<DateTime>(AssistedLivingSettingTypes.DataSyncedTime).ToLocalTime();
            }
        }

        public DateTime LastAccessesSynchronizationTime
        {
            get
            {
                // Applies the same local-time conversion as LastDataSynchronizationTime, here to
                // the stored access sync time.
                return settingsManager.GetCoreSetting<DateTime>(DigitalKeySettingTypes.AccessesSyncedTime).ToLocalTime();
            }
        }

        public int ServerSyncCalculatedSecondsTaken
        {
            get
            {
                // Returns the stored value without any unit conversion.
                return settingsManager.GetCoreSetting<int>(AssistedLivingSettingTypes.SyncAllTimeTaken);
            }
        }

        /// <summary>
        /// True only for the Numbers setting; every other password character type gives false.
        /// </summary>
        public bool IsPasswordNumeric { get { return settingsManager.GetCoreSetting<PasswordCharacters>(SharedSettingTypes.PasswordCharactersType) == PasswordCharacters.Numbers; } }

        /// <summary>
        /// Login names follow the same rule, where only LoginNameCharacters.Numbers gives true.
        /// </summary>
        public bool IsUserNameNumeric { get { return settingsManager.GetCoreSetting<LoginNameCharacters>(SharedSettingTypes.LoginNameCharactersType) == LoginNameCharacters.Numbers; } }

        public DefaultClientsTab DefaultClientsTab { get { return settingsManager.GetCoreSetting<DefaultClientsTab>(AssistedLivingSettingTypes.DefaultTab); } }

        public LoginMethod LoginMethod { get { return settingsManager.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType); } }

        /// <summary>
        /// Exposes the injected manager itself, so callers act on the same instance that
        /// DisableAllServerCommunication uses.
        /// </summary>
        public IConnectionStatusManager Connection { get { return connectionStatusManager; } }

        public string RenritoCareApplicationName { get { return serverConnection.ServerName; } }

        public string RenritoCareApplicationVersion { get { return serverConnection.ServerVersion.ToString(); } }

        /// <summary>
        /// Passes through the string form kept by the server connection rather than a DateTime.
        /// </summary>
        public string LastKnownServerTime { get { return serverConnection.LastHeartbeatUtcString; } }

        /// <summary>
        /// Fixed tab indexes rather than settings.
        /// </summary>
        public int MainViewStartPage { get { return 0; } }

        public int ClientViewStartPage { get { return 2; } }

        /// <summary>
        /// Plain auto-property whose value lives only in this instance and is not written to
        /// settings.
        /// </summary>
        public bool DarkSide { get; set; }

        /// <summary>
        /// Toggles the communication-disabled flag held by the connection status manager for
        /// ServerConnection only.
        /// </summary>
        public bool DisableAllServerCommunication
        {
            get
            {
                return connectionStatusManager.IsServerCommunicationDisabled<ServerConnection>();
            }
            set
            {
                // This class keeps no copy of the flag, so the getter also reflects changes made
                // through the manager elsewhere.
                connectionStatusManager.SetServerCommunicationDisabled<ServerConnection>(value);
            }
        }

        public bool ShowCriticalBatteryInformationIcons { get { return settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.DisplayLockBatteryStatus); } }

        public ServicesDisplayMode ServicesDisplayMode
        {
            get
            {
                return settingsManager.GetCoreSetting<ServicesDisplayMode>(TimeAndAttendanceSettingTypes.ServicesDisplayModeType);
            }
        }

        public bool DisplayTravelTime { get { return settingsManager.GetCoreSetting<bool>(TimeAndAttendanceSettingTypes.DisplayPlannedTravelTime); } }

        /// <summary>
        /// Both NFC values are requested from the NFC manager on every read.
        /// </summary>
        public bool NfcSupported { get { return nfcManager.IsAvailable; } }

        public bool NfcEnabled { get { return nfcManager.IsEnabled; } }

        /// <summary>
        /// The Bluetooth checks call into the platform implementation on each access instead of
        /// reading settings.
        /// </summary>
        public bool TransportBLESupported { get { return nativeImplementations.IsBluetoothLESupported(); } }

        public bool TransportClassicSupported { get { return nativeImplementations.IsBluetoothClassicSupported(); } }

        public bool LockingFailedWarningDialogEnabled { get { return settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.DisplayWarningOfNotConfirmedLockingPopup); } }

        public bool IsB3FotaEnabled { get { return settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.B3fotaEnabled); } }

        /// <summary>
        /// Installer name and type come from the platform layer and are not stored settings.
        /// </summary>
        public string InstallerName { get { return nativeImplementations.GetInstallationSourceName(); } }

        public InstallationSourceType InstallerType { get { return nativeImplementations.GetInstallationSourceType(); } }

        /// <summary>
        /// Read from the digital key settings, like the lock-related flags above.
        /// </summary>
        public bool IsCriticalBatteryDenyLockCommunication { get { return settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.CriticalBatteryDenyLockCommunication); } }
    }
}
