using System;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Session for performing B3FOTA "transfer-to-lock" on sandbox-locks (Tyra protocol)
    /// </summary>
    internal class TyraB3fotaTransferSession : AbstractB3fotaTransferTyraLockSession
    {
        /// <summary>
        /// The transfer session sends the image and keeps the connection open until the transfer
        /// ends or is interrupted; apply is done by a separate session.
        /// </summary>
        readonly string DEBUG_TAG = "TyraB3fotaTransferSession";




        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="transport">Session transport object</param>
        /// <param name="lockId">Lock ID (in server database)</param>
        /// <param name="authorization">Authorization object</param>
        /// <param name="settings">Settings manager</param>
        /// <param name="analytics">Analytics manager</param>
        /// <param name="model">Model Manager</param>
        /// <param name="native">native implementations</param>
        internal TyraB3fotaTransferSession(AbstractSessionTransport transport, string lockId, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Info(DEBUG_TAG, $"Created!");
        }


        /// <summary>
        /// Start B3FOTA process, listen for BT events and wait for fload transfer to complete (in pruduction estimate 10-30 minutes)
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteAuthenticatedSession()
        {
            Logger.Info(DEBUG_TAG, $"Executing B3FOTA Tx session!");

            // Start B3FOTA
            bool didStartB3Fota = await B3fotaStart();
            // Without an active B3FOTA start there is nothing to transfer, so the session fails at
            // once instead of waiting.
            if (didStartB3Fota == false)
            {
                Logger.Info(DEBUG_TAG, $"Failed starting B3FOTA!");
                throw new Exception("Failed starting TX-session");
            }

            // When B3FOTA is not active after start, the method returns without waiting, stopping
            // or throwing.
            if (IsB3fotaActive() == true)
            {
                Logger.Debug(DEBUG_TAG, $"Authentication session over -- any wait?");

                // Allow the connection to "stay open" for a while
                var finishedWithoutInterrupts = await ExecuteExtendedExecution();
                Logger.Debug(DEBUG_TAG, $"Authentication session over (finishedWithoutInterrupts = {finishedWithoutInterrupts})");
                // A dropped link after TRANSFER_COMPLETE still counts as success, since the whole
                // image has already reached the lock.
                if (finishedWithoutInterrupts == false && GetSessionB3fotaState() == B3fotaSessionState.TRANSFER_COMPLETE)
                {
                    // The connection was dropped, but the transfer was completed -- mark as completed anyway
                    finishedWithoutInterrupts = true;
                }

                //
                // To ensure that B3FOTA is terminated properly, send the B3FOTA STOP command!
                //
                await B3fotaStop();


                // Cancellation is reported as a task-cancel error, separate from a lost Bluetooth
                // link, so callers can tell a user abort from a connection drop.
                if (finishedWithoutInterrupts == false)
                {
                    // Has been interrupted (BLE-connection dropped for some reason?)
                    if (IsCancelled)
                    {
                        throw new SharedCoreException(SharedCoreErrorCode.TaskCancelledException);
                    }
                    else
                    {
                        throw new DigitalKeyException(DigitalKeyErrorCode.BluetoothConnectionLost, "TX-FOTA-session was interrupted");
                    }
                }
            }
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
