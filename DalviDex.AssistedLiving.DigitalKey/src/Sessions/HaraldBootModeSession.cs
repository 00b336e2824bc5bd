/*
 * Checks whether a lock can take an over-the-air firmware upgrade and, if it can, puts it into
 * boot mode. Execute loads the cached lock object and rejects a missing version, or one
 * FirmwareHelpers does not accept, with FirmwareUpgradeNotSupported. It then picks the boot-mode
 * path from the transport type. On the Classic path it raises RequireButtonPress and sends
 * SetBootMode through the communicator. The status text is updated before the support check and
 * again before boot mode is set.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Protocols;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;
using SharedCore.Analytics;
using SharedCore.Logging;
using SharedCore.Model;
using SharedCore.Server;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using SharedResources.Resources;
using DalviDex.AssistedLiving.DigitalKey.Helpers;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Harald BootMode session.
    /// </summary>
    internal class HaraldBootModeSession : AbstractHaraldLockSession
    {
        #region OBSERVABLE PROPERTIES
        /// <summary>
        /// Raised just before the boot-mode command so the UI can ask the user to press the lock
        /// button while it is sent.
        /// </summary>
        public event Action RequireButtonPress;
        #endregion

        #region PRIVATE PROPERTIES
        private readonly string DEBUG_TAG = "HaraldBootModeSession";
        /// <summary>
        /// Picks the boot-mode path in Execute; any other value fails the session after the OTA
        /// support check has passed.
        /// </summary>
        private readonly LockTransportType Type;
        private readonly List<string> ClientId;
        /// <summary>
        /// Passed to SupportsFirmwareUpgrade together with the lock object and the native
        /// implementations.
        /// </summary>
        private readonly SoftwareVersion Version;
        #endregion

        #region CONSTRUCTOR
        /// <summary>
        /// The lock id, the transport and the shared services go to the base lock session; only the
        /// transport type, the client ids and the version are kept here.
        /// </summary>
        internal HaraldBootModeSession(AbstractSessionTransport transport, List<string> clientId, string lockId, SoftwareVersion version, LockTransportType type, ISettingsManager settings, IAnalytics analytics, ModelManager model, ServerConnection server, IConnectionStatusManager connectionStatus, SharedCore.Device.INativeImplementations native) : base(transport, lockId, settings, analytics, model, server, connectionStatus, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            Type = type;
            ClientId = clientId;
            Version = version;
        }
        #endregion

        #region EXECUTE PIPELINE
        protected override async Task<bool> Execute()
        {
            Logger.Info(DEBUG_TAG, "Check if the lock support OTA?");
            UpdateSessionStatus(SharedResource.CheckFirmwareUpgradeSupport, false);
            // The lock object is loaded before the version is checked, so this lookup runs even
            // when the version is null.
            var lockObj = await GetLockObject();

            // A null version is treated as no OTA support, and is checked before
            // SupportsFirmwareUpgrade is given it.
            if (Version == null)
            {
                Logger.Info(DEBUG_TAG, "Opps -- lock does NOT support OTA upgrades!");
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareUpgradeNotSupported, "Lock does NOT support OTA firmware upgrades");
            }
            // The decision depends on the lock object and the platform's native implementations as
            // well as on Version.
            if (!FirmwareHelpers.SupportsFirmwareUpgrade(lockObj, nativeImplementations, Version))
            {
                Logger.Info(DEBUG_TAG, "Opps -- lock does NOT support OTA upgrades!");
                throw new DigitalKeyException(DigitalKeyErrorCode.FirmwareUpgradeNotSupported, "Lock does NOT support OTA firmware upgrades");
            }

            /// Update progress...
            UpdateSessionStatus(SharedResource.SettingBootMode, false);

            // Only the Classic transport can enter boot mode with this protocol; every other type
            // fails with FailedSettingBootMode.
            switch (Type)
            {
                case LockTransportType.Classic:
                    Logger.Info(DEBUG_TAG, "Setting boot mode -> Classic");
                    // Handlers run synchronously before the command is awaited, so the prompt
                    // appears before anything is sent to the lock.
                    RequireButtonPress?.Invoke();
                    // Success depends only on this call finishing without an exception.
                    await Communicator.SetBootMode();
                    break;
                default:
                    throw new DigitalKeyException(DigitalKeyErrorCode.FailedSettingBootMode, "Unsupported boot-mode transport for Harald protocol (type: " + Type.ToString() + ")");
            }
            // True means boot mode was requested; every failure reaches the caller as an
            // exception, never as false.
            return true;
        }
        #endregion
    }
}
