/*
 * Adds firmware-over-the-air transfer to the authenticated lock session. Before login the firmware
 * file is parsed into raw bytes. After login a derived session calls B3fotaStart, which derives a
 * sync id from the file content and opens a sync on the lock. The lock then pulls data through the
 * communicator's request-data event, which B3fotaRequestData answers chunk by chunk while updating
 * progress and time estimates; the transfer-complete and error events end it. B3fotaSessionState
 * tracks the host side and B3fotaLockSyncState mirrors the lock's reported state, while a
 * cancellation source lets completion, errors and stops cut short the wait in
 * ExecuteExtendedExecution.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using SharedCore.Analytics;
using SharedCore.Device;
using SharedCore.Logging;
using SharedCore.Settings;
using SharedCore.Sessions.Transports;
using SharedCore.Time;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Sessions.Communicators;
using DalviDex.AssistedLiving.DigitalKey.Settings;

namespace DalviDex.AssistedLiving.DigitalKey.Sessions
{
    /// <summary>
    /// Snapshot of one answered data request, built only when a progress handler is attached.
    /// </summary>
    internal class B3fotaSessionTransferProgressEventArgs : EventArgs
    {
        public B3fotaSessionTransferProgressEventArgs(AbstractB3fotaTransferTyraLockSession session)
        {
            Session = session;
        }

        public AbstractB3fotaTransferTyraLockSession Session { get; }

        public int SyncId { get; set; }

        public int Offset { get; set; }

        public int ChunkSize { get; set; }

        public int NbrOfSentBytes { get; set; }

        public int TotalNbrOfBytesSent { get; set; }

        public int TotalNbrOfBytes { get; set; }

        /// <summary>
        /// Whole percent of the file delivered after this chunk, truncated toward zero.
        /// </summary>
        public int Progress { get; set; }

        /// <summary>
        /// Time left in the extended execution window, counted from when B3fotaStart reset its
        /// references; it turns negative once that window has passed.
        /// </summary>
        public TimeSpan SessionETA { get; set; }

        /// <summary>
        /// Last computed estimate for sending the remaining bytes; it stays zero until the first
        /// estimate period has elapsed.
        /// </summary>
        public TimeSpan TotalETA { get; set; }
    }

    internal class B3fotaSessionTransferCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Gets or sets the synchronize identifier.
        /// </summary>
        /// <value>
        /// The synchronize identifier.
        /// </value>
        public int SyncId { get; set; }

        /// <summary>
        /// Firmware transfer is complete
        /// </summary>
        public B3fotaTransferCompleteResult Result { get; set; }

        /// <summary>
        /// Gets or sets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public int Message { get; set; }
    }

    internal class B3fotaSessionFirmwareAlreadyAppliedEventArgs : EventArgs
    {
        /// <summary>
        /// Host was trying to update FW with identical content. No reason to start
        /// </summary>
        public int SyncId { get; set; }
    }

    internal class B3fotaSessionStartedEventArgs : EventArgs
    {
        /// <summary>
        /// Host has started a B3FOTA-session
        /// </summary>
        public int SyncId { get; set; }
    }

    internal abstract class AbstractB3fotaTransferTyraLockSession : AbstractAuthenticatedTyraLockSession
    {
        #region Declarations

        private readonly string DEBUG_TAG = "AbstractB3fotaTransferTyraLockSession";

		#endregion

		#region Construction

		internal AbstractB3fotaTransferTyraLockSession(AbstractSessionTransport transport, string lockId, IAssistedLivingAuthorization authorization, ISettingsManager settings, IAnalytics analytics, ModelManager model, INativeImplementations native)
            : base(transport, lockId, authorization, settings, analytics, model, native)
        {
            Logger.Debug(DEBUG_TAG, "Created!");

            // An empty array means no firmware is loaded, so B3fotaStart and B3fotaRequestData
            // both treat the session as having nothing to send.
            FirmwareData = new byte[] { };

            RemainingTimeSpan = TimeSpan.Zero;
            LastDateTimeSyncReference = 0;
            NbrOfSentBytesSinceReference = 0;
            StartTimeReference = 0;
            NbrOfSentBytes = 0;

            // These handlers route the lock-driven transfer into this session for its whole
            // lifetime; the communicator's request-data event receives the chunk returned by
            // B3fotaRequestData.
            Communicator.OnB3fotaRequestData += (sender, e) => B3fotaRequestData(e);
            Communicator.OnB3fotaTransferComplete += (sender, e) => B3fotaTransferComplete(e);
            Communicator.OnB3fotaError += (sender, e) => B3fotaError(e);
        }
        #endregion

        /// <summary>
        /// Must be set before Execute runs, because its content is only parsed in
        /// ExecutePreAuthenticatedSession.
        /// </summary>
        internal FirmwareFile FirmwareFile { get; set; }

		#region Properties

        /// <summary>
        /// Zero means not yet derived; B3fotaStart fills it from the file hash, and B3fotaStop does
        /// nothing while it is zero.
        /// </summary>
        internal int SyncId { get; set; }

        internal B3fotaSyncState B3fotaLockSyncState { get; private set; }
            
        protected B3fotaSessionState B3fotaSessionState { get; private set; }

        /// <summary>
        /// Upper bound in bytes for each chunk, applied together with the lock's own per-request
        /// limit.
        /// </summary>
        internal int MaxChunkSize { get; set; } = 64;

        /// <summary>
        /// Minimum number of seconds between two recalculations of the remaining-time estimate.
        /// </summary>
        internal int EstimatePeriodSeconds { get; set; } = 3;

        /// <summary>
        /// Length of the wait in ExecuteExtendedExecution and of the window reported as SessionETA;
        /// zero or less disables the wait.
        /// </summary>
        internal int ExtendedExecutionSeconds { get; set; }

        /// <summary>
        /// Set when the lock reported a different sync id than the file's, meaning the sync was
        /// stopped instead of transferred in this run.
        /// </summary>
        internal bool B3fotaSyncIdChangedFirstTransferSkipped;
        #endregion

        #region Support
        protected byte[] FirmwareData;

        protected TimeSpan RemainingTimeSpan;

        /// <summary>
        /// Tick count at which the current estimate period began.
        /// </summary>
        protected long LastDateTimeSyncReference;

        /// <summary>
        /// Bytes sent since LastDateTimeSyncReference, reset each time a new estimate is computed.
        /// </summary>
        protected int NbrOfSentBytesSinceReference;

        protected int NbrOfSentBytes;

        protected long StartTimeReference;

        /// <summary>
        /// Exists only while ExecuteExtendedExecution is waiting; the complete, error and stop
        /// paths cancel it to end the wait early.
        /// </summary>
        protected System.Threading.CancellationTokenSource ExtendedExecutionCancellationToken;
        #endregion

        #region Events
        internal event EventHandler<B3fotaSessionTransferProgressEventArgs> OnB3fotaTransferProgress;

        internal event EventHandler<B3fotaSessionTransferCompleteEventArgs> OnB3fotaTransferComplete;

        internal event EventHandler<B3fotaSessionFirmwareAlreadyAppliedEventArgs> OnFirmwareAlreadyApplied;

        internal event EventHandler<B3fotaSessionStartedEventArgs> OnB3fotaStarted;
        #endregion

        /// <summary>
        /// Gets the run time state.
        /// </summary>  
        internal B3fotaSessionState GetSessionB3fotaState()
        {
            return B3fotaSessionState;
        }

		/// <summary>
		/// Returns at once; stopping B3FOTA and the base cancel run in the background in that
		/// order, and a failing stop is logged while the base cancel still runs.
		/// </summary>
		public override bool Cancel()
		{
			Logger.Debug(DEBUG_TAG, "B3FOTA compliant session asked to cancel");

			if (IsCancellable())
			{
				// The flag is set before the background task starts, so callers see the session as
				// cancelled immediately.
				IsCancelled = true;
				var ret = Task.Run(async () =>
				{
					Logger.Debug(DEBUG_TAG, "Cancel any ongoing B3FOTA");
					try
					{
						await B3fotaStop();
					}
					catch (Exception ex)
					{
						Logger.Warn(DEBUG_TAG, "Failed stopping B3FOTA on cancel (" + ex.Message + ")", ex);
					}

					Logger.Debug(DEBUG_TAG, "Cancel base");
					base.Cancel();
				});
				

				return true;
			}

			return false;
		}

		#region Overrides

		protected override async Task<bool> Cleanup(SessionCleanupBehaviour behaviour = SessionCleanupBehaviour.Gracefully)
        {
            Logger.Debug(DEBUG_TAG, "Cleaning up Session");
            // Handlers are detached before stopping, so nothing the stop triggers reaches outside
            // subscribers; a failed stop is logged and base cleanup still runs.
            OnB3fotaTransferProgress = null;
            OnB3fotaTransferComplete = null;
            OnFirmwareAlreadyApplied = null;
            OnB3fotaStarted = null;
            try
            {
                await B3fotaStop();
            }
            catch (Exception ex)
            {
                Logger.Warn(DEBUG_TAG, "Failed stopping B3FOTA on cleanup (" + ex.Message + ")", ex);
            }
            return await base.Cleanup(behaviour);
        }
        #endregion

        #region Virtuals
        protected override Task ExecutePreAuthenticatedSession()
        {
            Logger.Debug(DEBUG_TAG, "Loading firmware-file contents, if any!");
            
            // Without a file or content, FirmwareData stays empty and the session continues;
            // B3fotaStart will then decline to start.
            if (FirmwareFile != null && FirmwareFile.FileContent != null)
            {
                AbstractIntelHexFile intelHexFile = null;

                // Only the Arm architecture is handled. Any other type leaves intelHexFile null
                // and aborts the session before login.
                switch (FirmwareFile.ArchitectureType)
                {
                    case DalviDex.AssistedLiving.DigitalKey.Model.FirmwareArchitectureType.Arm:
                        Logger.Debug(DEBUG_TAG, "Creating IntelHex-file for ARM!");
                        intelHexFile = new ArmIntelHexFile(FirmwareFile.FileContent.Content);
                        break;
                }

                if (intelHexFile == null)
                {
                    Logger.Warn(DEBUG_TAG, "Failed creating IntelHex file -- unsupported type: "+ FirmwareFile.ArchitectureType);
                    throw new DigitalKeyException(DigitalKeyErrorCode.B3FotaFirmwareUpgradeFailed, "Unsupported type: " + FirmwareFile.ArchitectureType);
                }

                if (!intelHexFile.CheckValidFile())
                {
                    Logger.Debug(DEBUG_TAG, "IntelHex-file is invalid!");
                    throw new DigitalKeyException(DigitalKeyErrorCode.B3FotaFirmwareUpgradeFailed, "Created IntelHex-file is invalid!");
                }

                Logger.Debug(DEBUG_TAG, "Valid IntelHexFile!");
                // FirmwareData now holds the decoded bytes, and its length is the total announced
                // to the lock and used for all progress math.
                FirmwareData = intelHexFile.GetFileData();

                Logger.Debug(DEBUG_TAG, "FirmwareData length: " + FirmwareData.Length);
            }

            return Task.CompletedTask;
        }

        protected override Task ExecutePostAuthenticatedSession()
        {
            return Task.CompletedTask;
        }
        #endregion

        #region B3FOTA
        /// <summary>
        /// Returns false when the feature is disabled, the lock lacks support, no firmware is
        /// loaded, or starting throws, and true otherwise. It dereferences LockProperties and
        /// LockInformation, so it must run after Execute has authenticated.
        /// </summary>
        protected async Task<bool> B3fotaStart()
        {
            if (!settingsManager.GetCoreSetting<bool>(DigitalKeySettingTypes.B3fotaEnabled))
            {
                Logger.Info(DEBUG_TAG, "B3FOTA not Enabled, unable to Start");
                return false;
            }

            if (!LockProperties.SupportsB3fota)
            {
                Logger.Info(DEBUG_TAG, "B3FOTA Ignored - not supported by Lock properties");                
                return false;
            }

            if (FirmwareData.Length == 0 || FirmwareFile == null || FirmwareFile.FileContent == null)
            {
                Logger.Debug(DEBUG_TAG, "B3FOTA Ignored - no FW file to sync!");
                return false;
            }

            Logger.Info(DEBUG_TAG, "Request to start B3FOTA with file: "+FirmwareFile);

            if (SyncId == 0)
            {
                Logger.Debug(DEBUG_TAG, "Creating sync-id from file");
                // Hash of the file content, so equal content loaded twice gives the same id.
                using (var sha = System.Security.Cryptography.SHA256.Create())
                {
                    // Takes the first four bytes of the SHA-256 of the UTF-8 content as an int, so
                    // a SyncId set by the caller is kept as is.
                    SyncId = BitConverter.ToInt32(sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(FirmwareFile.FileContent.Content)), 0);
                }
            }

            await GetLockObject();

            Logger.Debug(DEBUG_TAG, "Initiate sync with syncId: " + SyncId);
            await Task.Delay(150);

            try
            {
                B3fotaSessionState = B3fotaSessionState.STARTING;

                var currentState = await Communicator.B3fotaStartSync(SyncId, FirmwareData.Length);
                B3fotaLockSyncState = currentState;

                Logger.Info(DEBUG_TAG, "Extracted sync-state: "+currentState);

                // When the lock's stored sync id differs, the sync is stopped and true is returned
                // without raising OnB3fotaStarted or transferring anything; the flag records that
                // this run was spent on the switch.
                if (LockInformation.B3FotaSyncId != SyncId)
                {
                    Logger.Info(DEBUG_TAG, String.Format("Stopping B3fota due to changing Syncid From: {0} To: {1} Lock will be busy wil erasing flash", LockInformation.B3FotaSyncId, SyncId));
                    await B3fotaStop();
                    B3fotaSyncIdChangedFirstTransferSkipped = true;
                    return true;
                }
                else
                {
                    Logger.Info(DEBUG_TAG, String.Format("Started B3fota and continuing with Syncid: {0}", SyncId));
                }

                OnB3fotaStarted?.Invoke(this, new B3fotaSessionStartedEventArgs { SyncId = SyncId });

                // Progress and estimate references restart here, so SessionETA and TotalETA are
                // measured from this start.
                RemainingTimeSpan = TimeSpan.Zero;
                LastDateTimeSyncReference = TimeManager.GetTimeLocal().Ticks;
                NbrOfSentBytesSinceReference = 0;
                StartTimeReference = TimeManager.GetTimeLocal().Ticks;
                NbrOfSentBytes = 0;

                // In the other reported states, the lock drives the transfer itself through
                // B3fotaRequestData.
                switch (currentState)
                {
                    case B3fotaSyncState.TRANSFER_COMPLETE:
                        Logger.Debug(DEBUG_TAG, "Manually inject 'Transfer-complete'");
                        // Transfer is already complete...

                        B3fotaSessionState = B3fotaSessionState.TRANSFER_COMPLETE;

                        // Reuses the normal completion path, which raises OnB3fotaTransferComplete
                        // and ends any extended wait.
                        B3fotaTransferComplete(new B3fotaTransferCompleteEventArgs
                        {
                            SyncId = SyncId,
                            Result = B3fotaTransferCompleteResult.OK,
                            Message = 0
                        });

                        // Make sure re-tries does not result in at new attempt to sync next loop-
                        Communicator.B3fotaSyncId = 0;
                        break;
                    case B3fotaSyncState.ALREADY_APPLIED:
                        Logger.Info(DEBUG_TAG, "Already applied");
                        
                        B3fotaSessionState = B3fotaSessionState.IDLE;
                        OnFirmwareAlreadyApplied?.Invoke(this, new B3fotaSessionFirmwareAlreadyAppliedEventArgs { SyncId = SyncId });

                        // Make sure re-tries does not result in at new attempt to sync next loop
                        Communicator.B3fotaSyncId = 0;
                        break;
                }

                return true;
            }
            catch (Exception ex)
            {
                Logger.Warn(DEBUG_TAG, "Failed starting B3FOTA (" + ex.Message + ")", ex);               
            }

            // Reached only after an exception, which is logged rather than rethrown.
            B3fotaSessionState = B3fotaSessionState.IDLE;
            return false;
        }

        protected async Task B3fotaStop()
        {
            Logger.Info(DEBUG_TAG, "Request to stop B3FOTA");

            // With no sync id or an already stopped state, nothing is sent to the lock.
            if (SyncId == 0)
            {
                Logger.Debug(DEBUG_TAG, "Ignored - no FW SyncId!");
                return;
            }

            if (B3fotaSessionState == B3fotaSessionState.STOPPED)
            {
                Logger.Debug(DEBUG_TAG, "Ignored - already stoppen");
                return;
            }

            Logger.Debug(DEBUG_TAG, "Stop sync with syncId: " + SyncId);

            await Communicator.B3fotaStopSync(30);
            // The state changes and the wait is cancelled only after the lock call returns. If it
            // throws, both are left as they were and the exception goes to the caller.
            B3fotaSessionState = B3fotaSessionState.STOPPED;
            ExtendedExecutionCancellationToken?.Cancel();
        }

        internal bool IsB3fotaActive()
        {
            // STARTING, TRANFERRING and any state not listed below count as active.
            switch(B3fotaSessionState)
            {
                case B3fotaSessionState.IDLE:
                case B3fotaSessionState.STOPPED:
                case B3fotaSessionState.TRANSFER_COMPLETE:
                    return false;
                default:
                    return true;
            }
        }        

        private byte[] B3fotaRequestData(B3fotaRequestDataEventArgs e)
        {
            Logger.Info(DEBUG_TAG, "Request for data for syncId: " + e.SyncId);

            if (e.Offset == 0)
            {
                analyticsManager.TrackEvent("B3Fota Starting the beginnging, Offset 0",
                        new System.Collections.Generic.Dictionary<string, string>
                        {
                {"FirmwareFile", FirmwareFile?.Name ?? "Missing File"},
                {"SyncId",  e.SyncId.ToString() }
                        });
            }

            // Requests for another sync id, an out-of-range offset or a negative limit get an
            // empty chunk. An offset equal to the length passes and yields a zero-length chunk.
            if (FirmwareData.Length != 0 && e.SyncId == SyncId &&
                e.Offset >= 0 && e.Offset <= FirmwareData.Length && e.MaxNbrOfBytes >= 0)
            {
                Logger.Debug(DEBUG_TAG, "Determining chunk-size. FW-data length: " + FirmwareData.Length + ", offset: " + e.Offset);
                var chunkSize = FirmwareData.Length - e.Offset;


                // For example, with length 1000, offset 960 and a lock limit of 100, the 40
                // remaining bytes stay under 64 and 100, so 40 bytes are sent. Progress is then
                // 1000 * 100 / 1000 = 100.
                if (chunkSize > MaxChunkSize) chunkSize = MaxChunkSize;

                if (chunkSize > e.MaxNbrOfBytes) chunkSize = e.MaxNbrOfBytes;

                Logger.Debug(DEBUG_TAG, "Extracting chunk size; " + chunkSize + ", offset: " + e.Offset);

                var chunk = new byte[chunkSize];
                Array.Copy(FirmwareData, e.Offset, chunk, 0, chunkSize);

                // Computed in double and truncated, so offset 0 with a 64-byte chunk of 1000 gives
                // 6400 / 1000 = 6.4, reported as 6.
                var newTransferProgress = (int)(((double)(e.Offset + chunkSize) * 100) / FirmwareData.Length);

                NbrOfSentBytesSinceReference += chunkSize;
                NbrOfSentBytes += chunkSize;

                var now = TimeManager.GetTimeLocal().Ticks;

                var deltaRef = now - LastDateTimeSyncReference;
                // Ticks are 100 ns, so 10000000 ticks is one second and the estimate is refreshed
                // at most once per EstimatePeriodSeconds.
                if (deltaRef > 10000000 * EstimatePeriodSeconds && NbrOfSentBytesSinceReference > 0)
                {
                    var remainingBytes = FirmwareData.Length - (e.Offset + chunkSize);
                    // Integer ticks per byte times remaining bytes. For example, 4 s (40000000
                    // ticks) over 800 bytes is 50000 ticks per byte, and 2000 remaining bytes give
                    // 100000000 ticks, or 10 s.
                    var estimateRemainingTimeInTicks = deltaRef / NbrOfSentBytesSinceReference * remainingBytes;

                    RemainingTimeSpan = TimeSpan.FromTicks(estimateRemainingTimeInTicks);

                    LastDateTimeSyncReference = now;
                    NbrOfSentBytesSinceReference = 0;
                }

                Logger.Info(DEBUG_TAG, "Data transfer progress: " + newTransferProgress + "%, estimate time for completion: " + RemainingTimeSpan);

                // Any answered request marks both sides as transferring, even if the start had
                // reported another state.
                B3fotaSessionState = B3fotaSessionState.TRANFERRING;
                B3fotaLockSyncState = B3fotaSyncState.TRANSFERING;

                if (OnB3fotaTransferProgress != null)
                {
                    var progressArgs = new B3fotaSessionTransferProgressEventArgs(this);

                    // End of the window (start plus ExtendedExecutionSeconds) minus now. For
                    // example, a 60 s window with 20 s elapsed gives 40 s.
                    var currentDuration = 10000000 * ExtendedExecutionSeconds + StartTimeReference - now;

                    progressArgs.SyncId = SyncId;
                    progressArgs.Offset = e.Offset;
                    progressArgs.ChunkSize = chunkSize;
                    progressArgs.NbrOfSentBytes = NbrOfSentBytes;
                    progressArgs.TotalNbrOfBytes = FirmwareData.Length;
                    progressArgs.TotalNbrOfBytesSent = e.Offset + chunkSize;
                    progressArgs.Progress = newTransferProgress;
                    progressArgs.SessionETA = TimeSpan.FromTicks(currentDuration);
                    progressArgs.TotalETA = RemainingTimeSpan;

                    OnB3fotaTransferProgress(this, progressArgs);
                }

                return chunk;
            }
            else
            {
                return new byte[] { };
            }
        }

        private void B3fotaTransferComplete(B3fotaTransferCompleteEventArgs e)
        {
            Logger.Info(DEBUG_TAG, "Transfer complete for syncId: " + e.SyncId);

            // The reported SyncId is this session's own value, not the one carried by the incoming
            // event.
            B3fotaLockSyncState = B3fotaSyncState.TRANSFER_COMPLETE;
            B3fotaSessionState = B3fotaSessionState.TRANSFER_COMPLETE;

            var mappedArgs = new B3fotaSessionTransferCompleteEventArgs();
            mappedArgs.SyncId = SyncId;  
            mappedArgs.Result = e.Result;
            mappedArgs.Message = e.Message;

            OnB3fotaTransferComplete?.Invoke(this, mappedArgs);

            // Ends any extended wait early, so ExecuteExtendedExecution returns false after
            // completion.
            ExtendedExecutionCancellationToken?.Cancel();
        }

        private void B3fotaError(B3fotaErrorEventArgs e)
        {
            Logger.Error(DEBUG_TAG, "B3FOTA error event for syncId: " + e.SyncId, e.Exception);
            // Only logs and ends the wait; neither state field is changed here.
            ExtendedExecutionCancellationToken?.Cancel();
        }

        /// <summary>
        /// Returns true only if the full ExtendedExecutionSeconds elapsed. Cancellation by
        /// completion, error or stop surfaces as an exception from Task.Delay and yields false, as
        /// does a non-positive duration.
        /// </summary>
        protected async Task<bool> ExecuteExtendedExecution()
        {
            var completed = false;

            Logger.Debug(DEBUG_TAG, "Executing extended execution (" + ExtendedExecutionSeconds + "s)");

            if (ExtendedExecutionSeconds > 0)
            {
                ExtendedExecutionCancellationToken = new System.Threading.CancellationTokenSource();

                try
                {
                    Logger.Debug(DEBUG_TAG, "Extended execution time detected -- initiate wait for " + ExtendedExecutionSeconds + "s");
                    await Task.Delay(TimeSpan.FromSeconds(ExtendedExecutionSeconds), ExtendedExecutionCancellationToken.Token);
                    Logger.Debug(DEBUG_TAG, "Done waiting for extended execution time!");
                    completed = true;
                }
                catch(Exception ex)
                {
                    Logger.Warn(DEBUG_TAG, "Opps -- exception while waiting for externded execution!", ex);
                    completed = false;
                }

                // Cleared afterwards, so later completion or stop calls find nothing to cancel.
                ExtendedExecutionCancellationToken = null;                
            }

            return completed;
        }
        #endregion
    }
}
