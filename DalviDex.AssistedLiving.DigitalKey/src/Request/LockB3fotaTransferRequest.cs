/*
 * Runs a firmware transfer to a lock as a series of transfer sessions over one transport.
 * ProcessRequest first runs an initial session unless that is skipped, and runs it a second time
 * after a delay when the session reports it was skipped because its sync id changed. It then
 * loops: wait a fallback delay, recheck preconditions, run another session, until the request is
 * cancelled, the transfer completes or the firmware is already applied. Cancel interrupts the
 * pending fallback wait through the shared FallbackCancellationToken field. Failures are logged
 * and swallowed unless ShouldFailSilently is false.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;
using SharedResources.Resources;
using DalviDex.AssistedLiving.DigitalKey.Model;
using Lock = DalviDex.AssistedLiving.DigitalKey.Model.Lock;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.DigitalKey.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class LockB3fotaTransferRequest : AbstractB3fotaLockSessionRequest<B3FotaResponse>
    {
        private const string DEBUG_TAG = nameof(LockB3fotaTransferRequest);

        public bool ShouldFailSilently { get; set; } = true;

        public bool B3fotaNoFallback { get; set; } = false;

        /// <summary>
        /// Holds the source for the current fallback wait only, so that Cancel can interrupt it; it
        /// is null outside that wait.
        /// </summary>
        protected CancellationTokenSource FallbackCancellationToken;

        /// <summary>
        /// Counts the subsequent sessions started during the current ProcessRequest call, since it
        /// is reset at the start of each run.
        /// </summary>
        protected int NbrOfSubseqTransferSessions;

        /// <summary>
        /// With B3fotaNoFallback set, these three values are fixed at 10 s fallback, 2500 s
        /// transfer and 3 attempts; otherwise each access reads the core settings again.
        /// </summary>
        private int B3fotaSubsequentFallbackSeconds => B3fotaNoFallback ? 10 : Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaSubsequentFallbackSeconds);

        private int B3fotaSubsequentTransferSeconds => B3fotaNoFallback ? 2500 : Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaSubsequentTransferSeconds);

        private int B3fotaNbrOfSubSeqConnectionAttempts => B3fotaNoFallback ? 3 : Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaNbrOfSubSeqConnectionAttempts);

        /// <summary>
        /// For experimental purposes et all, skip the initial TX...
        /// </summary>
        public bool B3fotaSkipInitialTransfer { get; set; }

        /// <summary>
        /// Wait between the skipped first initial session and its retry.
        /// </summary>
        internal TimeSpan SecondInitialTransferDelay { get; set; } = TimeSpan.FromSeconds(10);

        internal override async Task ProcessRequest(AbstractSessionTransport transport, Lock lockObject)
        {
            Logger.Info(DEBUG_TAG, $"Processing B3FOTA request with transport {transport} for lock {lockObject}");
            NbrOfSubseqTransferSessions = 0;

            try
            {
                if (!B3fotaSkipInitialTransfer)
                {
                    var session = new TyraB3fotaTransferSession(transport, lockObject.ObjectId, Core.AssistedLivingManager.Authorization, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);
                    // Resolves to the same value as B3fotaSubsequentTransferSeconds.
                    var nbrOfSeconds = B3fotaNoFallback ? 2500 : Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaSubsequentTransferSeconds);

                    Logger.Info(DEBUG_TAG, $"Running the initial TX session for {nbrOfSeconds} seconds");

                    session.ExtendedExecutionSeconds = nbrOfSeconds;
                    await RunSession(session);

                    // The first session ended without transferring, so a fresh session is created
                    // and run after a status update and a delay.
                    if (session.B3fotaSyncIdChangedFirstTransferSkipped)
                    {
                        Core.SetStatus(this, new SharedCore.CoreStatusUpdateEventArgs(SharedResource.TextInitializationCompletedPreparingFirmwareTransfer));

                        await Task.Delay(SecondInitialTransferDelay);

                        session = new TyraB3fotaTransferSession(transport, lockObject.ObjectId, Core.AssistedLivingManager.Authorization, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);
                        session.ExtendedExecutionSeconds = nbrOfSeconds;
                        await RunSession(session);
                    }
                }

                // A value of zero or less skips the subsequent loop entirely.
                if (B3fotaSubsequentTransferSeconds > 0)
                {
                    Logger.Info(DEBUG_TAG, $"Starting subseq. transfer process with {B3fotaSubsequentTransferSeconds}s, and fallback of {B3fotaSubsequentFallbackSeconds}s");

                    var nbrOfConsecutiveFailures = 0;

                    // The body always runs at least once, even if the transfer already finished
                    // during the initial sessions.
                    do
                    {
                        // A fallback of zero or less makes attempts follow each other with no
                        // wait.
                        if (!HasBeenCancelled && B3fotaSubsequentFallbackSeconds > 0)
                        {
                            Logger.Info(DEBUG_TAG, $"Fallback time {B3fotaSubsequentFallbackSeconds}s");

                            FallbackCancellationToken = new CancellationTokenSource();
                            // Cancelling here throws TaskCanceledException, which the inner catch
                            // does not cover, so the run ends in the outer catch.
                            await Task.Delay(TimeSpan.FromSeconds(B3fotaSubsequentFallbackSeconds), FallbackCancellationToken.Token);

                            Logger.Info(DEBUG_TAG, "Fallback done!");

                            // Cleared so that a later Cancel does not act on a finished wait.
                            FallbackCancellationToken = null;
                        }

                        await VerifyPreconditions();

                        if (!HasBeenCancelled)
                        {
                            Logger.Info(DEBUG_TAG, $"Attempt a subseq transfer for {B3fotaSubsequentTransferSeconds}s (nbrOfConsecutiveFailures = {nbrOfConsecutiveFailures})");

                            try
                            {
                                var session = new TyraB3fotaTransferSession(transport, lockObject.ObjectId, Core.AssistedLivingManager.Authorization, Core.Settings, Core.Analytics, Core.DigitalKeyManager.Model, Core.NativeImplementations);

                                if (session != null)
                                {
                                    NbrOfSubseqTransferSessions++;

                                    session.ExtendedExecutionSeconds = B3fotaSubsequentTransferSeconds;
                                    await RunSession(session);
                                    // Only consecutive failures count: with a limit of 3, the
                                    // sequence fail, fail, success, fail leaves the counter at 1
                                    // and the loop continues.
                                    nbrOfConsecutiveFailures = 0;
                                }
                            }
                            catch (Exception e)
                            {
                                Logger.Warn(DEBUG_TAG, $"Subseq transfer failed due to: {e.Message}", e);

                                nbrOfConsecutiveFailures++;
                            }

                            // The exception thrown here is handled by the outer catch, so with
                            // ShouldFailSilently left at true it is only logged.
                            if (nbrOfConsecutiveFailures >= B3fotaNbrOfSubSeqConnectionAttempts)
                            {
                                Logger.Warn(DEBUG_TAG, $"Passed our upper limit of subseq. transfer attempts ({B3fotaNbrOfSubSeqConnectionAttempts})");

                                throw new SharedCoreException(SharedCoreErrorCode.UnableToContactLock, $"Reached {B3fotaNbrOfSubSeqConnectionAttempts} nbr of failed subseq. transfer attempts");
                            }
                        }
                    } while (!HasBeenCancelled && !B3fotaTransferCompleted && !B3fotaFirmwareAlreadyApplied);
                }
                else
                {
                    Logger.Info(DEBUG_TAG, "No subseq transfer defined -- we're done");
                }
            }
            catch (Exception e)
            {
                // Covers session failures, the attempt limit and a cancelled fallback wait alike.
                if (ShouldFailSilently)
                {
                    Logger.Warn(DEBUG_TAG, "Transfer requests failed silently", e);
                }
                else
                {
                    throw;
                }
            }
        }

        public override bool Cancel()
        {
            // The fallback wait is interrupted only when the base class accepts the cancellation.
            if (base.Cancel())
            {
                Logger.Info(DEBUG_TAG, "Cancel B3FOTA TX session!");
                FallbackCancellationToken?.Cancel();

                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Only logs the exception and builds no report.
        /// </summary>
        internal override void CreateSessionFailedReport(Exception exception)
        {
            Logger.Info(DEBUG_TAG, "Create session failed report: " + exception);
        }

        protected override async Task<B3FotaResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, "Creating response");

            return await base.CreateResponse();
        }
    }
}
