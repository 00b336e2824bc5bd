/*
 * Lets a lock session request run a B3FOTA firmware transfer and report on it. RunSession wires a
 * Tyra B3FOTA session's events to this request, sets the chunk size and attaches a firmware file
 * before the base class runs the session. If no file was given, it tries to pick a cached
 * compatible one. The event handlers store flags and the first and last progress events.
 * CreateResponse then copies these into the response and may file a session-ended lock report.
 * DisposeRequest clears the client-facing events.
 */
using SharedCore.Logging;
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.DigitalKey.Settings;
using SharedCore;
using TaskExtensions = SharedCore.Helpers.TaskExtensions;
using SharedCore.Exceptions;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{

    /// <summary>
    /// Class B3fotaTransferProgressEventArgs 
    /// </summary>

    public class B3fotaTransferProgressEventArgs : EventArgs
    {
        /// <summary>
        /// Progress values are copied one-to-one from the session's progress event in
        /// B3fotaTransferProgress.
        /// </summary>
        public int SyncId { set; get; }
        public int NbrOfSentBytes { set; get; }
        public int TotalNbrOfBytesSent { set; get; }
        public int TotalNbrOfBytes { set; get; }
        public int Progress { set; get; }
        public TimeSpan SessionETA { set; get; }
        public TimeSpan TotalETA { set; get; }
    }

    /// <summary>
    /// Class B3fotaTransferCompleteEventArgs 
    /// </summary>
    public class B3fotaTransferCompleteEventArgs : EventArgs
    {
        /// <summary>
        /// Successful is true only when the session's completion result is OK.
        /// </summary>
        public int SyncId { set; get; }
        public bool Successful { set; get; }
    }

    /// <summary>
    /// Abstract class AbstractB3fotaLockSessionRequest extends the Abstract class AbstractLockSessionRequest
    /// </summary>
    public abstract class AbstractB3fotaLockSessionRequest<R> : AbstractLockSessionRequest<R> where R : AbstractB3fotaLockSessionResponse, new()
    {

        /// <summary>
        /// 
        /// <value>
        /// The FirmwareFile
        /// </value>
        /// </summary>
        public FirmwareFile B3fotaFirmwareFile { get; set; } = null;

        #region observables

        /// <summary>
        /// Event handler for OnB3fotaTransferProgress
        /// </summary>
        public event EventHandler<B3fotaTransferProgressEventArgs> OnB3fotaTransferProgress;
        /// <summary>
        /// Event handler for OnB3fotaTransferComplete
        /// </summary>
        public event EventHandler<B3fotaTransferCompleteEventArgs> OnB3fotaTransferComplete;

        #endregion observables

        /// <summary>
        /// Tag passed to every Logger call in this class.
        /// </summary>
        private readonly string DEBUG_TAG = "AbstractB3fotaLockSessionRequest";

        /// <summary>
        /// 
        /// <value>
        /// The GenerateB3FotaSessionEndedLockReport
        /// </value>
        /// </summary>
        protected bool GenerateB3FotaSessionEndedLockReport { set; get; } = true;

        /// <summary>
        /// 
        /// <value>
        /// The B3fotaSupported
        /// </value>
        /// </summary>
        protected bool B3fotaSupported { get; private set; }
        /// <summary>
        /// 
        /// <value>
        /// The B3fotaStarted
        /// </value>
        /// </summary>
        protected bool B3fotaStarted { get; private set; }
        /// <summary>
        /// 
        /// <value>
        /// The B3fotaTransferCompleted
        /// </value>
        /// </summary>
        protected bool B3fotaTransferCompleted { get; private set; }

        /// <summary>
        /// 
        /// <value>
        /// The B3fotaFirmwareAlreadyApplied
        /// </value>
        /// </summary>
        protected bool B3fotaFirmwareAlreadyApplied { get; private set; }

        #region overloads

        /// <summary>
        /// Adds no checks of its own and relies only on the base preconditions.
        /// </summary>
        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();
        }

        internal override async Task<bool> RunSession(AbstractSession session)
        {
            Logger.Debug(DEBUG_TAG, $"Run session {session}");
            // A null session fails with NoResult before any handler is wired or firmware is
            // fetched.
            if (session == null) throw new SharedCoreException(SharedCoreErrorCode.NoResult, "Invalid session!");
            // Only Tyra B3FOTA sessions get firmware and event wiring; every other session goes
            // straight to the base RunSession.
            if (session is AbstractB3fotaTransferTyraLockSession tyraSession)
            {
                // Each anonymous handler forwards to a member method, which records state for
                // CreateResponse or re-raises the event to clients.
                tyraSession.OnB3fotaTransferProgress += delegate (object sender, B3fotaSessionTransferProgressEventArgs e)
                {
                    B3fotaTransferProgress(e);
                };
                tyraSession.OnB3fotaTransferComplete += delegate (object sender, B3fotaSessionTransferCompleteEventArgs e)
                {
                    B3fotaTransferComplete(e);
                };
                tyraSession.OnB3fotaStarted += delegate (object sender, B3fotaSessionStartedEventArgs e)
                {
                    B3FotaStarted(e);
                };
                tyraSession.OnFirmwareAlreadyApplied += delegate (object sender, B3fotaSessionFirmwareAlreadyAppliedEventArgs e)
                {
                    B3FotaFirmwareAlreadyApplied(e);
                };
                tyraSession.OnExtractedLockProperties += delegate (object sender, LockProperties lockProperties)
                {
                    B3fotaExtractedLockProperties(lockProperties);
                };
                // The chunk size comes from core settings, not from the firmware file.
                tyraSession.MaxChunkSize = Core.Settings.GetCoreSetting<int>(DigitalKeySettingTypes.B3fotaChunkSizeBytes);

                // When no file was set on the request, a GetB3FotaFirmwareRequest with this
                // request's Token and LockId looks for one.
                if (B3fotaFirmwareFile == null)
                {
                    // Allow to apply outside fota update by auto-picking compatible existing firmware cached
                    Logger.Debug(DEBUG_TAG, $"No FW file defined -- auto-pick from cached compatible FWs");

                    GetB3FotaFirmwareRequest getB3FotaFirmwareRequest = new GetB3FotaFirmwareRequest
                    {
                        Token = Token,
                        LockId = LockId
                    };
                    getB3FotaFirmwareRequest.SetExecutingCore(Core);
                    GetFirmwareResponse getFirmwareResponse = await getB3FotaFirmwareRequest.Process();
                    // If the lookup returns a null response or no file, B3fotaFirmwareFile stays
                    // null and the session gets no firmware.
                    if (getFirmwareResponse?.FirmwareFile != null)
                    {
                        B3fotaFirmwareFile = getFirmwareResponse.FirmwareFile;
                        Logger.Info(DEBUG_TAG, $"Using FW: {B3fotaFirmwareFile}");
                    }
                }

                if (B3fotaFirmwareFile != null)
                {
                    // Content is loaded against the DigitalKeyManager model before the file is
                    // handed to the session, so the session receives a loaded file.
                    await B3fotaFirmwareFile.LoadContent(Core.DigitalKeyManager.Model);
                    tyraSession.FirmwareFile = B3fotaFirmwareFile;
                }
            }

            // Runs only after all wiring is done, so events raised during the session reach the
            // handlers above.
            return await base.RunSession(session);
        }

        private void B3fotaExtractedLockProperties(LockProperties extractedLockProperties)
        {
            // Set from lock properties the session extracts and reported as B3fotaSupported in the
            // response.
            B3fotaSupported = extractedLockProperties.SupportsB3fota;
        }

        protected override async Task<R> CreateResponse()
        {
            Logger.Debug(DEBUG_TAG, $"Time to create a B3FOTA resp!");
            // The base builds the response first; the B3FOTA fields are then layered onto it.
            R resp = await base.CreateResponse();
            resp.B3fotaSupported = B3fotaSupported;
            resp.B3fotaDidStart = B3fotaStarted;
            resp.B3fotaTransferCompleted = B3fotaTransferCompleted;
            resp.B3fotaFirmwareAlreadyApplied = B3fotaFirmwareAlreadyApplied;

            // Both fields are set only after at least one progress event, so a session without
            // transfer leaves the offset fields at their defaults.
            if (b3fotaTransferFirstProgress != null && b3fotaTransferLastProgress != null) 
            {
                // The start offset is the first event's running total minus that event's own
                // chunk, e.g. a total of 4096 after a 1024-byte chunk gives 3072.
                resp.B3fotaTransferStartOffset = b3fotaTransferFirstProgress.TotalNbrOfBytesSent - b3fotaTransferFirstProgress.NbrOfSentBytes;
                // Counts bytes sent in this session as the last running total minus the first
                // event's Offset.
                resp.B3fotaTransferNbrOfBytes = b3fotaTransferLastProgress.TotalNbrOfBytesSent - b3fotaTransferFirstProgress.Offset;
                // Remaining bytes are the firmware length minus the last running total, e.g. 10000
                // − 6000 = 4000.
                resp.B3fotaTransferNbrOfBytesLeft = b3fotaTransferLastProgress.TotalNbrOfBytes - b3fotaTransferLastProgress.TotalNbrOfBytesSent;
            }

            // A report needs at least one progress event, and subclasses can turn it off through
            // GenerateB3FotaSessionEndedLockReport.
            if (b3fotaTransferLastProgress != null && GenerateB3FotaSessionEndedLockReport)
            {
                // Create a report
                B3FotaSessionEndedLockReport x = new B3FotaSessionEndedLockReport
                {
                    FirmwareDistributionStatus = (int)b3fotaTransferLastProgress.Session.B3fotaLockSyncState,
                    FirmwareLength = b3fotaTransferLastProgress.TotalNbrOfBytes,
                    FirmwareOffset = b3fotaTransferLastProgress.TotalNbrOfBytesSent,
                    SyncId = b3fotaTransferLastProgress.SyncId.ToString(),

                    LockId = LockId,
                    LocationId = TypeOfObjectHolder == RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
                };
                // LocationId is filled only when the object holder is a Location; otherwise it is
                // an empty string.
                CreateLockReportRequest createLockReportRequest = new CreateLockReportRequest(x, ClientIds.ToArray())
                {
                    Token = Token
                };
                createLockReportRequest.SetExecutingCore(Core);
                // The report request is handed to TaskExtensions.ForgetOrThrow rather than
                // awaited, so the response is returned without waiting for the report.
                TaskExtensions.ForgetOrThrow(createLockReportRequest.Process());
            }

            return resp;
        }

        protected override async Task DisposeRequest()
        {
            // Base disposal runs first. Setting the events to null then drops all client
            // subscribers, so later session events are no longer forwarded.
            await base.DisposeRequest();
            Logger.Debug(DEBUG_TAG, $"Disposing request!");
            OnB3fotaTransferProgress = null;
            OnB3fotaTransferComplete = null;
        }

        /// <summary>
        /// Handle started event from session
        /// </summary>
        internal virtual void B3FotaStarted(B3fotaSessionStartedEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"B3FOTA started");
            // Once set, this is never reset in this class, and CreateResponse reports it as
            // B3fotaDidStart.
            B3fotaStarted = true;
        }


        /// <summary>
        /// The first event is kept for the start offset and the last for totals and the lock
        /// report; both stay null until progress arrives.
        /// </summary>
        private B3fotaSessionTransferProgressEventArgs b3fotaTransferFirstProgress = null;
        private B3fotaSessionTransferProgressEventArgs b3fotaTransferLastProgress = null;
        /// <summary>
        /// Forward event from session to client
        /// </summary>
        internal virtual void B3fotaTransferProgress(B3fotaSessionTransferProgressEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"B3FOTA transfer progress reported @ {e.Progress}%");
            // The first event is captured only once, while the last one is overwritten on every
            // call.
            if (b3fotaTransferFirstProgress == null) b3fotaTransferFirstProgress = e;
            b3fotaTransferLastProgress = e;
            // The session's event is re-wrapped in the public args type. Only the listed values
            // reach clients, not Offset or Session.
            OnB3fotaTransferProgress?.Invoke(this, new B3fotaTransferProgressEventArgs
            {
                SyncId = e.SyncId,
                Progress = e.Progress,
                NbrOfSentBytes = e.NbrOfSentBytes,
                TotalNbrOfBytes = e.TotalNbrOfBytes,
                TotalNbrOfBytesSent = e.TotalNbrOfBytesSent,
                SessionETA = e.SessionETA,
                TotalETA = e.TotalETA
            });
        }

        /// <summary>
        /// Forward event from session to client
        /// </summary>
        internal virtual void B3fotaTransferComplete(B3fotaSessionTransferCompleteEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"B3FOTA transfer complete with result {e.Result}");
            // Set to true only on an OK result, so a later non-OK completion turns it back to
            // false.
            B3fotaTransferCompleted = e.Result == Sessions.Communicators.B3fotaTransferCompleteResult.OK;
            OnB3fotaTransferComplete?.Invoke(this, new B3fotaTransferCompleteEventArgs
            {
                SyncId = e.SyncId,
                Successful = e.Result == Sessions.Communicators.B3fotaTransferCompleteResult.OK
            });
        }

        /// <summary>
        /// Handle firmware already applied event from session
        /// </summary>
        private void B3FotaFirmwareAlreadyApplied(B3fotaSessionFirmwareAlreadyAppliedEventArgs e)
        {
            Logger.Debug(DEBUG_TAG, $"B3FOTA already applied for SyncId : {e.SyncId}");
            // Reported in the response as B3fotaFirmwareAlreadyApplied and never cleared in this
            // class.
            B3fotaFirmwareAlreadyApplied = true;
        }
        #endregion
    }
}
