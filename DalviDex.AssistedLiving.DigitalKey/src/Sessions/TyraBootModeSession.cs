using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Helpers;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Session for the SandBox-lock (Tyra protocol)
    /// </summary>
    internal class TyraBootModeSession : AbstractAuthenticatedTyraLockSession
    {
        /// <summary>
        /// Puts the lock into firmware boot mode for the transport it is reached over; the lock
        /// reboots, so the session ends without logout.
        /// </summary>
        readonly string DEBUG_TAG = "TyraBootModeSession";

        /// <summary>
        /// Picks the boot mode sent to the lock; only Classic and BLE are valid, any other value
        /// fails in ExecuteAuthenticatedSession.
        /// </summary>
        readonly LockTransportType Type;
        readonly List<string> ClientId;


        /// <summary>
        /// Create Authentication interface for LOCK with given ID (and start exchanging data with it)
        /// </summary>
        /// <param name="transport">Session transport object</param>
        /// <param name="clientId">BT client ID (serial)</param>
        /// <param name="lockId">Lock ID (in server database)</param>
        /// <param name="type">Classic or LE?</param>
        /// <param name="authorization">Authorization object</param>
        /// <param name="settings">Settings manager</param>
        /// <param name="analytics">Analytics manager</param>
        /// <param name="model">Model Manager</param>
        /// <param name="native">native implementations</param>
        internal TyraBootModeSession(AbstractSessionTransport transport, List<string> clientId, string lockId, LockTransportType type, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, $"Created!");
            Type = type;
            ClientId = clientId;

            // Do not log off the lock this way (since we reboot the lock to enter boot-mode)
            SkipLogout = true;
        }

        /// <summary>
        /// Create pre-authenticated protocol for LOCK with given ID (and start exchanging data with it)
        /// </summary>
        /// <returns>Task</returns>
        protected override Task ExecutePreAuthenticatedSession()
        {
            // No pre-auth steps are needed; the work is done in the authenticated phase.
            return Task.CompletedTask;
        }


        /// <summary>
        /// Create authenticated protocol for LOCK with given ID (and start exchanging data with it)
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteAuthenticatedSession()
        {
            Logger.Info(DEBUG_TAG, $"Check if the lock support OTA?");
            UpdateSessionStatus(SharedResources.Resources.SharedResource.CheckFirmwareUpgradeSupport, false, -1);

            // The version comes from the live properties response rather than the stored lock
            // object, so support is judged on the firmware actually running.
            var lockResponse = await Communicator.GetProperties();
            var lockVersionObject = TyraBlobHelpers.ExtractLockVersionFromPropertiesData(lockResponse);
            Logger.Info(DEBUG_TAG, $"SW ver :" + lockVersionObject?.ToString());

            var lockObject = await GetLockObject();
            // Checked before boot mode is set, so a lock without OTA support is never rebooted
            // into a boot mode it cannot use.
            if (!FirmwareHelpers.SupportsFirmwareUpgrade(lockObject, nativeImplementations, lockVersionObject))
            {
                Logger.Warn(DEBUG_TAG, $"Opps -- lock does NOT support OTA upgrades!");
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareUpgradeNotSupported, "Lock does NOT support OTA firmware upgrades");
            }

            
            UpdateSessionStatus(SharedResources.Resources.SharedResource.SettingBootMode, false, -1);

            switch (Type)
            {
                case LockTransportType.Classic:
                    Logger.Info(DEBUG_TAG, $"Setting boot mode -> Classic");
                    await Communicator.SetBootMode(TyraBootmode.Classic);
                    break;

                case LockTransportType.BLE:
                    Logger.Info(DEBUG_TAG, $"Setting boot mode -> LE");
                    await Communicator.SetBootMode(TyraBootmode.LE);
                    break;

                default:
                    // Any transport other than Classic or BLE has no Tyra boot mode, so the
                    // session fails instead of leaving the lock unchanged without warning.
                    throw new DigitalKeyException(DigitalKeyErrorCode.FailedSettingBootMode, $"Unsupported boot-mode transport for Tyra protocol (type: {Type.ToString()})");
            }

            // Done
        }



        /// <summary>
        /// Create post-authenticated protocol for LOCK with given ID (and start exchanging data with it)
        /// </summary>
        /// <returns>Task</returns>
        protected override Task ExecutePostAuthenticatedSession()
        {
            // Nothing runs after boot mode is set, because the lock reboots and the link does not
            // survive.
            return Task.CompletedTask;
        }

        /// <summary>
        /// Overridden
        /// </summary>
        /// <param name="behaviour">Session cleanup behavoir (defaults to activated behaviour by background task attribute -- specifically set it to BruteForce to force cleanup right away)</param>
        /// <returns>TRUE if cleanup succeeded, FALSE otherwise</returns>
        protected override Task<bool> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            // We override the cleanup behaviour, because we want to FORCEFULLY drop the BT connection if it is not handled/closed as planned!
            return base.Cleanup(SessionCleanupBehaviour.BruteForce);
        }
    }
}
