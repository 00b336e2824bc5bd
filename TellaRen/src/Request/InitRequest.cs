/*
 * Runs the app's startup sequence as a request that yields an InitResponse. It sets mode flags,
 * prepares settings and storage, then creates and initializes the permission and feature managers
 * in dependency order. Later managers are built from the Authorization, NotificationManager and
 * Cache of the assisted-living manager, and the personal-assistance manager also takes the
 * time-and-attendance cache. After a registration check, it logs device info, starts battery
 * tracking and the core timer, and marks initialization complete.
 */
using System;
using System.Diagnostics;
using System.Threading;
using System.Threading.Tasks;
using SharedResources.Resources;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.NFC;
using SharedCore.Request;
using SharedCore.Settings.Model;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.PersonalAssistance;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance;
using Xamarin.Essentials;
using TellaRen.Response;
using TellaRen.Settings;
using TellaRen.Storage;
using SharedCore.Exceptions;
using SharedCore.ResourcePermissions;
using SharedCore.ResourcePermissions.Manager;
using SharedCore.Settings;

namespace TellaRen.Request
{
    public class InitRequest : AbstractInitRequest<InitResponse, RenritoPhoneCoreApi>
    {
        private const string DEBUG_TAG = nameof(InitRequest);
        private const string UNINSTALL_CORE_BLOCKER_TOKEN = "UninstallOldApp";

        private readonly AutoResetEvent UninstallFinished = new AutoResetEvent(false);

        public bool CoreOnlyMode { get; set; }

        public bool IsIntegration { get; set; }

        /// <summary>
        /// No checks are made here, so processing always goes ahead.
        /// </summary>
        protected override Task VerifyPreconditions()
        {
            return Task.CompletedTask;
        }

        protected override async Task<InitResponse> ProcessRequest()
        {
            // The base processing is awaited first and its result is discarded; this method builds
            // its own response.
            await base.ProcessRequest();

            // The flag is copied onto Core before any manager is created below, so each manager
            // built afterwards is created while Core already carries it.
            Core.IsIntegratedMode = IsIntegration;

            // The screen lock flag is cleared on every init run.
            Core.ScreenLockActive = false;

            UpdateStatus(SharedResource.TextPreparingAppForLogin);
            // The stopwatch covers every step from here to the final log line.
            var timer = Stopwatch.StartNew();
            Logger.Info(DEBUG_TAG, "Init started");
            // This is replaced on every run, unlike the managers below, and this instance is the
            // one handed to CoreInfo.
            Core.SupportedFeaturesManager = new DalviDexSupportedFeaturesManager();
            
            //settings
            Logger.Debug(DEBUG_TAG, "Loading settings.");

            // Setting-type registration and the token move to secure storage happen only on an
            // initialized settings manager. Otherwise only a warning is logged and init continues
            // with the same Core.Settings.
            if (Core.Settings.IsInitialized)
            {
                Logger.Debug(DEBUG_TAG, "Successfully Initialize settings manager.");
                await CoreSettingTypes.RegisterCoreSettingTypes(Core.Settings);
                await SettingsHelpers.MigrateCoreTokenToSecureStorage(Core.Settings, SharedEssentials.GetSecureStorage);
            }
            else
            {
                Logger.Warn(DEBUG_TAG, $"Settings Manager was not initialized.");
            }
            
            // The stored AppVersion setting is rewritten only on the first launch of a new build.
            if (SharedEssentials.GetVersionTracking.IsFirstLaunchForCurrentBuild)
            {
                Logger.Info(DEBUG_TAG,
                    $@"Detected first launch for current version {SharedEssentials.GetVersionTracking.CurrentVersion}"
                    + $@" build {SharedEssentials.GetVersionTracking.CurrentBuild}");
                Logger.Info(DEBUG_TAG, $@"Previous version {SharedEssentials.GetVersionTracking.PreviousVersion}"
                    + $@" build {SharedEssentials.GetVersionTracking.PreviousBuild}");
                await Core.Settings.UpdateCoreSetting(SharedSettingTypes.AppVersion, Core.AppVersion);

            }

            // The migration runs before any manager is constructed from Core.BaseStorage.
            if (SecureDatabaseToEncryptedDatabaseMigration.IsMigrationNeeded())
            {
                await SecureDatabaseToEncryptedDatabaseMigration.DoMigration(Core.Settings, Core.BaseStorage);
            }

            Logger.Debug(DEBUG_TAG, "Loading permissions.");

            // Each manager follows the same pattern: an existing instance on Core is kept, but
            // Initialize is still awaited on it every run.
            if (Core.Permissions == null)
                Core.Permissions = new PermissionManager(Core.BaseStorage);

            // Permissions are initialized before any manager that is constructed with them.
            await Core.Permissions.Initialize();
            
            if (Core.AssistedLivingManager == null)
                Core.AssistedLivingManager = new AssistedLivingManager(
                    Core.BaseStorage,
                    Core.Settings,
                    Core.ConnectionStatus,
                    Core.Analytics,
                    Core.NativeImplementations,
                    Core.Permissions);
            
            // This manager is initialized before the managers below, which are constructed from
            // its Authorization, NotificationManager, Cache or Server.
            await Core.AssistedLivingManager.Initialize();
            
            if (Core.DigitalKeyManager == null)
                Core.DigitalKeyManager = new DigitalKeyManager(Core.AssistedLivingManager.Authorization,
                    Core.BaseStorage, 
                    Core.Settings, 
                    Core.ConnectionStatus, 
                    Core.AssistedLivingManager.NotificationManager, 
                    Core.Analytics, 
                    Core.NativeImplementations,
                    Core.Permissions,
                    Core.AssistedLivingManager.Cache);
            
            await Core.DigitalKeyManager.Initialize();

            if (Core.CommunicationManager == null)
                Core.CommunicationManager = new CommunicationManager(
                    Core.BaseStorage,
                    Core.Permissions,
                    Core.ConnectionStatus,
                    Core.Settings,
                    Core.AssistedLivingManager.Authorization,
                    Core.AssistedLivingManager.Cache);
            
            await Core.CommunicationManager.Init();

            // Time and attendance must exist before the personal-assistance manager, which is
            // constructed from its Cache.
            if (Core.TimeAndAttendance == null)
                Core.TimeAndAttendance = new TimeAndAttendanceManager(
                    Core.AssistedLivingManager.Authorization,
                    Core.BaseStorage,
                    Core.Permissions,
                    Core.ConnectionStatus,
                    Core.Settings,
                    Core.AssistedLivingManager.NotificationManager,
                    Core.Analytics,
                    Core.AssistedLivingManager.Cache);
            
            await Core.TimeAndAttendance.Initialize();

            if (Core.PersonalAssistanceManager == null)
                Core.PersonalAssistanceManager = new PersonalAssistanceManager(
                    Core.TimeAndAttendance.Cache,
                    Core.AssistedLivingManager.Authorization,
                    Core.BaseStorage,
                    Core.Settings,
                    Core.ConnectionStatus,
                    Core.Permissions);
            
            await Core.PersonalAssistanceManager.Initialize();
            
            // CoreInfo is only constructed here; no initialization call follows for it.
            if (Core.CoreInfo == null)
                Core.CoreInfo = new CoreInformation(Core.AppVersion,
                    Core.AssistedLivingManager.Authorization,
                    Core.Settings, 
                    Core.AssistedLivingManager.Server, 
                    Core.NativeImplementations, 
                    Core.ConnectionStatus, 
                    Core.NfcManager,
                    Core.SupportedFeaturesManager);
            //logger
            if (Core.SpecialFeatures.SpecialFeaturesEnabled)
                await Logger.SetLogLevel("Debug", Core.Settings);
            else
                await Logger.SetLogLevel(Core.Settings.GetCoreSetting<string>(SharedSettingTypes.LogLevel),
                    Core.Settings);

            // Above, the log level is forced to "Debug" when special features are on, otherwise it
            // comes from the stored LogLevel setting. An unregistered core throws here after all
            // managers are initialized, so device logging, the timer and InitCompleted are
            // skipped.
            if (!SettingsHelpers.IsCoreRegistered(Core.Settings))
            {
                throw new SharedCoreException(SharedCoreErrorCode.CoreAppWasNotRegistered);
            }

            LogDeviceInfo();

            TrackBatteryInfo();

            Core.StartTimer();

            UpdateStatus(SharedResource.TextAppIsReadyForLogin);

            // The flag is set only after every step above has succeeded, so any exception thrown
            // earlier leaves it unset.
            Core.InitCompleted = true;

            // The elapsed time covers the whole run, including the base processing.
            Logger.Info(DEBUG_TAG, "Init finished, took " + timer.ElapsedMilliseconds + " ms to execute");

            return new InitResponse();
        }
    }
}
