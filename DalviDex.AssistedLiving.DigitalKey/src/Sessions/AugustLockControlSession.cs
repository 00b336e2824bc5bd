/*
 * Runs a single lock or unlock command as a session. The constructor records which command is
 * wanted along with the object holder. Execute, called by the inherited Run after setup succeeds,
 * sends that command through the communicator. Connection, retries and cleanup all come from the
 * base session lifecycle.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Settings;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Model;
using ModelManager = DalviDex.AssistedLiving.DigitalKey.Model.ModelManager;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Session that controls a lock (unlock/lock) asynchronously.
    /// </summary>
    internal class AugustLockControlSession : AbstractAugustLockSession
    {
        /// <summary>
        /// Set once in the constructor; decides which command Execute sends.
        /// </summary>
        private readonly AugustLockControlType LockControl;
        private String ObjectHolderId { get; set; }
        private RenritoObjectHolderType ObjectHolderType { get; set; }

        private readonly String DEBUG_TAG = "AugustLockControlSession";

        /// <summary>
        /// Initializes a new instance of the <see cref="AugustLockControlSession"/> class.
        /// </summary>
        /// <param name="lockId">Lock id.</param>
        /// <param name="objectHolderId">Object holder id.</param>
        /// <param name="objectHolderType">Object holder type.</param>
        /// <param name="lockControl">Lock control type (lock/unlock).</param>
        /// <param name="settings">Settings.</param>
        /// <param name="analytics">Analytics manager.</param>
        /// <param name="model">Model.</param>
        /// <param name="native">Native implementations.</param>
        internal AugustLockControlSession(string lockId, string objectHolderId, RenritoObjectHolderType objectHolderType, AugustLockControlType lockControl, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            :base(lockId, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");
            LockControl = lockControl;
            ObjectHolderId = objectHolderId;
            ObjectHolderType = objectHolderType;
        }

        protected override async Task<bool> Execute()
        {
            Logger.Debug(DEBUG_TAG, "Execute!");

            // A control type other than Lock or Unlock sends no command, and Execute still returns
            // true.
            switch (LockControl)
            {
                case AugustLockControlType.Lock:
                    // Any exception from the command propagates to Run, which logs it, cleans up
                    // and rethrows it.
                    await Communicator.Lock(identifier: "identifier");
                    break;
                case AugustLockControlType.Unlock:
                    await Communicator.Unlock(identifier: "identifier");
                    break;
            }

            // Reached only when the awaited command completes without throwing, so Run records the
            // session as successful.
            return true;
        }
    }
}
