using System;
using System.Threading;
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
    /// Session for performing B3FOTA "apply" action on sandbox-locks (Tyra protocol)
    /// </summary>
    internal class TyraB3fotaApplySession : AbstractB3fotaTransferTyraLockSession
    {
        /// <summary>
        /// The apply session waits for the lock's transfer-complete report, sends the apply
        /// command, stores the new version for bundled images and then raises B3fotaApplyCompleted.
        /// </summary>
        readonly string DEBUG_TAG = "TyraB3fotaApplySession";


        /// <summary>
        /// Invoked when an attempt to B3FOTA-apply an image, which was fully transferraed, was reported from the lock
        /// </summary>
        internal event EventHandler<B3fotaSessionFirmwareAppliedEventArgs> B3fotaApplyCompleted;

        /// <summary>
        /// Starts unset and is set when the apply completes or throws; a throw is kept in
        /// applyException, which ExecuteAuthenticatedSession rethrows.
        /// </summary>
        readonly AutoResetEvent waitForApplyComplete = new AutoResetEvent(false);

        Exception applyException;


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
        internal TyraB3fotaApplySession(AbstractSessionTransport transport, string lockId, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Info(DEBUG_TAG, $"Created!");

            // The apply work starts from this handler, so the subscription must exist before
            // B3fotaStart is called in ExecuteAuthenticatedSession.
            OnB3fotaTransferComplete += TyraB3fotaApplySession_OnB3fotaTransferComplete;
            
        }


        /// <summary>
        /// Dispose
        /// </summary>
        public override void Dispose()
        {
            base.Dispose();

            // Dropping subscribers after base disposal stops a late background apply task from
            // calling listeners of a disposed session.
            B3fotaApplyCompleted = null;
        }


        /// <summary>
        /// Start B3FOTA process and wait for the firmware to be applied (or time out)
        /// </summary>
        /// <returns>Task</returns>
        protected override async Task ExecuteAuthenticatedSession()
        {
            Logger.Info(DEBUG_TAG, $"Executing B3FOTA Apply session!");

            // Without an active B3FOTA start there is nothing to apply, so the session fails at
            // once instead of waiting.
            if (await B3fotaStart() == false)
            {
                Logger.Info(DEBUG_TAG, $"Failed starting B3FOTA!");
                throw new Exception("Failed starting apply-session");
            }

            // Wait for firmware to be applied (or timeout within reasonable time)
            bool applyTimedOut = await Task.Run(() =>
            {
                Logger.Info(DEBUG_TAG, $"Waiting for firmware to apply...");
                // WaitOne returns false when the 40000 ms (40 s) limit passes, so the result is
                // negated to mean "timed out"; a timeout is only logged and the session ends
                // normally.
                return !waitForApplyComplete.WaitOne(40000);
            });

            if (applyException != null)
            {
                throw applyException;
            }

            if (applyTimedOut == true)
            {
                Logger.Warn(DEBUG_TAG, $"Waiting for firmware to apply timed out!");
            }
            else
            {
                Logger.Info(DEBUG_TAG, $"Firmware to apply complete!");
            }
        }




        /// <summary>
        /// Runs on the event raiser's thread, so the apply runs as fire-and-forget and any
        /// exception is caught inside B3fotaTransferCompleteAction and handed to the waiting session.
        /// </summary>
        private void TyraB3fotaApplySession_OnB3fotaTransferComplete(object sender, B3fotaSessionTransferCompleteEventArgs e)
        {
            // Run task here, since we should not BLOCK the delegate!
            _ = Task.Run(async () => await B3fotaTransferCompleteAction(e));
        }

        private async Task B3fotaTransferCompleteAction(B3fotaSessionTransferCompleteEventArgs e)
        {
            Logger.Info(DEBUG_TAG, $"Transfer complete action; apply!");

            try
            {
                // Execute the apply!
                if (FirmwareFile == null)
                {
                    throw new ArgumentNullException(nameof(FirmwareFile));
                }

                UpdateSessionStatus(SharedResources.Resources.SharedResource.OngoingFirmwareUpgradeDataTransfer, false, -1);


                // Execute the apply command!
                await Communicator.B3fotaApplyFirmware(e.SyncId, FirmwareFile.ContentType);


                // Storing lock software version when complete
                var applyEventArgs = new B3fotaSessionFirmwareAppliedEventArgs();
                // Only application firmware images (alone or bundled with a bootloader) carry a
                // version stored on the lock object; for a bootloader alone
                // AppliedFirmwareVersion keeps its default empty SoftwareVersion.
                if (FirmwareFile.ContentType == FirmwareContentType.BootloaderBundledFirmware || FirmwareFile.ContentType == FirmwareContentType.Firmware)
                {
                    var lockObject = await GetLockObject();
                    var newVersion = FirmwareHelpers.ExtractFirmwareVersion(FirmwareFile);
                    Logger.Info(DEBUG_TAG, $"Updating Lock-object with new SoftwareVersion: {lockObject.SoftwareVersion} -> {newVersion}");
                    applyEventArgs.AppliedFirmwareVersion = newVersion;

                    // Store new SW ver
                    lockObject.SoftwareVersion = newVersion;
                    // The version is stored before the event is raised, so listeners see the new
                    // version already saved in the model.
                    await modelManager.StoreLock(lockObject);
                }


                // Do not skip logout; the lock seems more reliable if we log out after this
                SkipLogout = false;


                // Raise the Apply-complete event
                applyEventArgs.SyncId = SyncId;
                applyEventArgs.Result = e.Result;
                // The waiter is released before listeners run, so a slow or throwing handler
                // cannot hold the session past the apply.
                waitForApplyComplete.Set();
                B3fotaApplyCompleted?.Invoke(this, applyEventArgs);
            }
            catch (Exception ex)
            {
                Logger.Error(DEBUG_TAG, $"Failed B3FOTA FW-apply! Ex: {ex}", ex);
                applyException = ex;
                waitForApplyComplete.Set();
            }

        }
    }
}
