/*
 * Holds the module managers and drives them from a periodic timer, while tracking forced-logout
 * and screen-lock state. Session-invalid events from each module's server connector only record a
 * logout flag and reason. The next timer tick turns that flag, or a login older than 48 hours,
 * into one raised ResourceHasBeenLoggedOut event, then forwards the tick to the managers. Screen
 * lock is polled through ShouldApplicationLockBeActive, which weighs the login method, pause
 * requests, integrated mode and the configured delay since the last unlock. The managers must be
 * assigned before SubscribeToSessionInvalid or a timer tick uses them.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Logging;
using DalviDex.AssistedLiving;
using DalviDex.AssistedLiving.Communication;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.PersonalAssistance;
using DalviDex.AssistedLiving.Server;
using DalviDex.AssistedLiving.Settings;
using DalviDex.AssistedLiving.TimeAndAttendance;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;
using DalviDex.AssistedLiving.Workspace;
using TellaRen.Settings;
using ZXing.Mobile;

namespace TellaRen
{
    /// <summary>
    /// Handles session state, screen lock, forced logout and the timers of the module managers.
    /// </summary>
    public class RenritoPhoneCoreApi : SharedCore.Core, IAssistedLivingSupportedCore, ITimeAndAttendanceSupportedCore,
                                        IDigitalKeySupportedCore, IAssistedLivingCommunicationSupportedCore,
                                        IPersonalAssistanceSupportedCore, IModuleSupportedCore
    {
        private const string DEBUG_TAG = "RenritoPhoneCoreApi";

        public CoreInformation CoreInfo { get; internal set; }

        /// <summary>
        /// Reads through AssistedLivingManager, so it only works once that manager has been
        /// assigned.
        /// </summary>
        public WorkspaceManager ActiveWorkspace
        {
            get { return AssistedLivingManager.CurrentWorkspace; }
        }

        /// <summary>
        /// Set by LogoutResource when a listener was called; TimerTicked checks it so the logout
        /// event is raised once, and nothing in this class clears it again.
        /// </summary>
        public bool ForcedLogoutSignaled { get; set; }

        /// <summary>
        /// Raised either by a session-invalid event or by the 48-hour check in TimerTicked; it is
        /// acted on only at the next timer tick.
        /// </summary>
        public bool ForceResourceLogout { get; set; }

        public string ForceResourceLogoutReson { get; set; }

        public bool ScreenLockActive { get; set; }

        /// <summary>
        /// Start point for the lock delay; while the lock is active it holds DateTime.MinValue, so
        /// the elapsed time is always far beyond any delay.
        /// </summary>
        public DateTime LastScreenLockDeactivationTime { get; set; }

        public bool IsIntegratedMode { get; internal set; }

        internal SharedCore.ResourcePermissions.IPermissionManager Permissions { get; set; }
        /// <summary>
        /// Each entry is one pause request; the same object may be added more than once, and each
        /// Add needs its own Remove before the lock can return.
        /// </summary>
        internal List<object> ScreenLockPausedObjects = new List<object>();

        public DalviDexSupportedFeaturesManager SupportedFeaturesManager { get; internal set; }

        public delegate Task ResourceHasBeenLoggedOutDelegate(string reason);

        public event ResourceHasBeenLoggedOutDelegate ResourceHasBeenLoggedOut;
        public event AssistedLivingManager.AsyncEventHandler<bool> ActivateScreenLock;
        public event AssistedLivingManager.AsyncEventHandler InactivateScreenLock;

        /// <summary>
        /// The barcode scanner is registered with the Xamarin.Forms DependencyService only when
        /// registerDependencies is true, matching the flag passed to the base core.
        /// </summary>
        public RenritoPhoneCoreApi(string appVersion, bool registerDependencies = true) : base(new TellaRen.Analytics.DalviDexAnalytics(appVersion), appVersion, registerDependencies)
        {
            if(registerDependencies)
            {
                Xamarin.Forms.DependencyService.Register<IMobileBarcodeScanner, MobileBarcodeScanner>();
            }
            
        }

        #region IAssistedLivingSupportedCore

        public CommunicationManager CommunicationManager { get; internal set; }

        public AssistedLivingManager AssistedLivingManager { get; internal set; }

        #endregion

        #region ITimeAndAttendanceSupportedCore

        public TimeAndAttendanceManager TimeAndAttendance { get; internal set; }

        #endregion

        #region IPersonalAssistanceSupportedCore

        public PersonalAssistanceManager PersonalAssistanceManager { get; internal set; }

        #endregion

        #region IDigitalKeySupportedCore

        public DigitalKeyManager DigitalKeyManager { get; internal set; }

        #endregion

        public bool LoginCompleted { get; set; } = false;

        public override void ResetCore()
        {
            AssistedLivingManager.Reset();
        }

        /// <summary>
        /// All five managers and their server connectors must be non-null here; calling this twice
        /// subscribes the handler twice, so it would run twice per event.
        /// </summary>
        public void SubscribeToSessionInvalid()
        {
            AssistedLivingManager.Server.OnSessionInvalid += Server_OnSessionInvalid;
            DigitalKeyManager.Server.OnSessionInvalid += Server_OnSessionInvalid;
            CommunicationManager.CommunicationServerConnector.OnSessionInvalid += Server_OnSessionInvalid;
            TimeAndAttendance.Server.OnSessionInvalid += Server_OnSessionInvalid;
            PersonalAssistanceManager.Server.OnSessionInvalid += Server_OnSessionInvalid;
        }

        public void UnsubscribeToSessionInvalid()
        {
            AssistedLivingManager.Server.OnSessionInvalid -= Server_OnSessionInvalid;
            DigitalKeyManager.Server.OnSessionInvalid -= Server_OnSessionInvalid;
            CommunicationManager.CommunicationServerConnector.OnSessionInvalid -= Server_OnSessionInvalid;
            TimeAndAttendance.Server.OnSessionInvalid -= Server_OnSessionInvalid;
            PersonalAssistanceManager.Server.OnSessionInvalid -= Server_OnSessionInvalid;
        }

        /// <summary>
        /// The try body cannot fail, so the returned task is completed with true; false is only the
        /// path for a caught exception.
        /// </summary>
        internal Task<bool> InitCoreValues()
        {
            try
            {
                return Task.FromResult(true);
            } catch (Exception ex)
            {
                Logger.Debug("InitCoreValues", $"Exception during InitCoreValues(). Exception-Message: {ex.Message}");
                return Task.FromResult(false);
            }
        }

        /// <summary>
        /// Only records the request; the actual logout happens in TimerTicked, which also requires
        /// a completed, non-integrated login.
        /// </summary>
        private void Server_OnSessionInvalid(object sender, string reason)
        {
            //Ignore wrong-session-invalid events while screen is locked because the token will change anyways. There is no harm in poosible false positives.
            if (ScreenLockActive) { return; }

            ForceResourceLogout = true;
            ForceResourceLogoutReson = reason;
        }

        /// <summary>
        /// A fresh timer starts unlocked, with the lock delay counted from now.
        /// </summary>
        public override void StartTimer()
        {
            base.StartTimer();
            ScreenLockActive = false;
            LastScreenLockDeactivationTime = SharedCore.Time.TimeManager.GetTimeLocal();
        }

        public void RequestScreenLockPause(object objectRequestingPaused)
        {
            ScreenLockPausedObjects.Add(objectRequestingPaused);
        }

        public void RequestScreenLockResume(object objectRequestingResume)
        {
            // List.Remove drops only the first matching entry and does nothing if the object was
            // never added.
            ScreenLockPausedObjects.Remove(objectRequestingResume);
        }

        /// <summary>
        /// The UI handler is awaited before the state is cleared, and the deactivation time
        /// restarts the delay countdown from this moment.
        /// </summary>
        public async Task InactivateScreenLockInternal()
        {
            if(InactivateScreenLock != null)
            {
                await InactivateScreenLock();
            }
            ScreenLockActive = false;
            LastScreenLockDeactivationTime = SharedCore.Time.TimeManager.GetTimeLocal();
        }

        /// <summary>
        /// Does nothing without a subscriber or when already locked; the handler's result becomes
        /// the lock state, so a false answer leaves the screen unlocked.
        /// </summary>
        public async Task ActivateScreenLockInternal()
        {
            if (ActivateScreenLock != null && !ScreenLockActive)
            {
                ScreenLockActive = await ActivateScreenLock();

                if (ScreenLockActive)
                {
                    LastScreenLockDeactivationTime = DateTime.MinValue;
                    SharedCore.Logging.Logger.Debug("RenritoPhoneSharedCore", "Screenlock activated");
                }
                
            }
        }


        /// <summary>
        /// Checks run in order and the first match decides: excluded login methods, pause requests,
        /// integrated mode and a zero delay all return false before any time is compared.
        /// </summary>
        public bool ShouldApplicationLockBeActive()
        {
            //Value is minutes.
            int lockScreenDelayMinutes = Settings.GetCoreSetting<int>(AssistedLivingSettingTypes.LockScreenDelay);

            var loginMethodType = Settings.GetCoreSetting<LoginMethod>(AssistedLivingSettingTypes.LoginMethodType);

            if (loginMethodType == LoginMethod.Anonymous ||
                loginMethodType == LoginMethod.Mandatory ||
                loginMethodType == LoginMethod.MobilePhoneNumber)
            {
                return false;
            }

            //Some object still needs access to the system.
            if (ScreenLockPausedObjects.Count > 0)
            {
                return false;
            }

            if (IsIntegratedMode)
            {
                return false;
            }

            // A delay of zero turns the lock off entirely instead of locking at once.
            if(lockScreenDelayMinutes == 0)
            {
                return false;
            }

            // Example: with a 5-minute delay and the last unlock at 10:00, a call at 10:05 gives 5
            // >= 5 and locks, while 10:04:59 does not.
            if ((SharedCore.Time.TimeManager.GetTimeLocal() - LastScreenLockDeactivationTime).TotalMinutes >= lockScreenDelayMinutes)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Each tick first checks the session age, then performs any pending forced logout, and
        /// only then forwards the tick to the managers.
        /// </summary>
        protected override async Task TimerTicked(object args)
        {
            //Logoff if logged-in too long
            if (LoginCompleted && !IsIntegratedMode)
            {
                // 48 * 60 is 2880 minutes; a login authorized at 09:00 on one day triggers the
                // logout on a tick after 09:00 two days later.
                if ((SharedCore.Time.TimeManager.GetTimeLocal() - AssistedLivingManager.Authorization.AuthorizedAt).TotalMinutes > 48 * 60)
                {
                    ForceResourceLogout = true;
                    ForceResourceLogoutReson = SharedResources.Resources.SharedResource.TextLoggedInTooLong;
                }
            }

            // ForcedLogoutSignaled stops a second logout event on later ticks, since
            // ForceResourceLogout stays true.
            if (LoginCompleted && !IsIntegratedMode && ForceResourceLogout && !ForcedLogoutSignaled)
            {
                Logger.Info("RenritoPhoneSharedCore.Timer", $"Resource is being forcefully logged out because: {ForceResourceLogoutReson}");
                await LogoutResource();
                Logger.Info("RenritoPhoneSharedCore.Timer", "Forced logout completed");
            }

            // Only CommunicationManager is null-checked; the other three managers must exist, and
            // PersonalAssistanceManager receives no tick here.
            await AssistedLivingManager.TimerTicked();
            await DigitalKeyManager.TimerTicked();
            await TimeAndAttendance.TimerTicked();
            if (CommunicationManager != null)
            {
                await CommunicationManager.TimerTicked();
            }
        }





        /// <summary>
        /// The signaled flag is set before awaiting the listeners, so a tick arriving during the
        /// await does not raise the event again; without listeners the flag stays false and later
        /// ticks try again.
        /// </summary>
        public async Task LogoutResource()
        {
            if (ResourceHasBeenLoggedOut != null)
            {
                ForcedLogoutSignaled = true;
                Logger.Info("RenritoPhoneSharedCore.LogoutResource", "Session is invalid, signal to UI to logout");
                await ResourceHasBeenLoggedOut(ForceResourceLogoutReson);
            }
            else
            {
                Logger.Info("RenritoPhoneSharedCore.LogoutResource", "Session is invalid, nothing happened since nobody is listening");
            }
        }

        public override bool IsCoreRegistered()
        {
            return SettingsHelpers.IsCoreRegistered(Settings);
        }


    }
}
