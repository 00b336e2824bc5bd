/*
 * Reads or writes configuration parameters on a lock over a single session, choosing the session
 * class by the lock's protocol. CreateLockSession maps the request Type onto that protocol's own
 * operation type and builds a Harald or Tyra parameter session with ParametersToSet. It wires the
 * session's extraction events to two handlers that keep the latest LockProperties and
 * LockParametersConfiguration in private properties. CreateResponse later copies both into the
 * response, so either stays null if its event never fired. A Set with a known HasBattery also
 * updates the stored lock and submits a battery report, and a session failure leads to a
 * communication-failed report.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.DigitalKey.Sessions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.Response;
using SharedCore.Exceptions;
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Sessions.Transports;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class LockParametersRequest : AbstractLockSingleSessionRequest<LockParametersResponse>
    {
        /// <summary>
        /// Used as the tag for the Info messages; the Debug messages below use a different tag.
        /// </summary>
        private const string DEBUG_TAG = "LockParametersRequest";

        /// <summary>
        /// Only Get and Set are mapped, so any other value makes CreateLockSession throw for either
        /// protocol.
        /// </summary>
        public LockParametersRequestType Type { get; set; }

        /// <summary>
        /// [optional]
        /// If don't know battery-status for lock: Leave this from request, then it'll be set during session
        /// </summary>
        public bool? HasBattery { get; set; }

        /// <summary>
        /// the parameters to set if succefull SET opertion
        /// </summary>
        public byte[] ParametersToSet { get; set; } = new byte[0];

        /// <summary>
        /// Filled only by the session's OnExtractedLockProperties event and passed to the response
        /// unchanged.
        /// </summary>
        private LockProperties LockProperties { get; set; }
        /// <summary>
        /// Filled only by the session's OnExtractedLockParametersConfiguration event and passed to
        /// the response unchanged.
        /// </summary>
        private LockParametersConfiguration LockParametersConfiguration { get; set; }

        internal override Task<AbstractSession> CreateLockSession(AbstractSessionTransport transport, Lock lockObject)
        {
            // Logged for every request, including a Get, where ParametersToSet is usually left as
            // its empty default.
            Logger.Info(DEBUG_TAG, $"Setting parameters: {ByteHelper.ByteArrayToString(ParametersToSet)} to device: {LockId}");

            AbstractSession session;

            switch (lockObject.Protocol)
            {
                // Unlike the Tyra session, the Harald session also receives the digital-key server
                // and the connection status.
                case LockProtocolType.Harald:
                    ParameterOperationType haraldOperationType;

                    switch (Type)
                    {
                        case LockParametersRequestType.Get:
                            haraldOperationType = ParameterOperationType.Get;
                            break;

                        case LockParametersRequestType.Set:
                            haraldOperationType = ParameterOperationType.Set;
                            break;

                        default:
                            throw new DigitalKeyException(DigitalKeyErrorCode.ProtocolError, $"Unsupported Tyra lock control type; {Type.ToString()}");
                    } // switch ()

                    session = new HaraldParameterSession(transport,
                                                        ClientIds,
                                                        lockObject.ObjectId,
                                                        haraldOperationType,
                                                        Core.AssistedLivingManager.Authorization,
                                                        Core.Settings,
                                                        Core.Analytics,
                                                        Core.DigitalKeyManager.Model,
                                                        Core.DigitalKeyManager.Server,
                                                        Core.ConnectionStatus,
                                                        Core.NativeImplementations,
                                                        ParametersToSet);

                    ((HaraldParameterSession)session).OnExtractedLockProperties += (sender, lockProperties) =>
                    {
                        // Both handlers only store what they receive, so a later raise of the same
                        // event overwrites the earlier value.
                        ExtractedLockProperties(lockProperties);
                    };

                    ((HaraldParameterSession)session).OnExtractedLockParametersConfiguration += (sender, lockParametersConfiguration) =>
                    {
                        ExtractedLockParametersConfiguration(lockParametersConfiguration);
                    };

                    break;

                case LockProtocolType.Tyra:
                    TyraParameterOperationType tyraOpeationType;

                    switch (Type)
                    {
                        case LockParametersRequestType.Get:
                            tyraOpeationType = TyraParameterOperationType.Get;
                            break;

                        case LockParametersRequestType.Set:
                            tyraOpeationType = TyraParameterOperationType.Set;
                            break;

                        default:
                            throw new DigitalKeyException(DigitalKeyErrorCode.ProtocolError, $"Unsupported Tyra lock control type; {Type.ToString()}");
                    } // switch ()

                    var tyraSession = new TyraParameterSession(transport,
                                                                ClientIds,
                                                                lockObject.ObjectId,
                                                                tyraOpeationType,
                                                                Core.AssistedLivingManager.Authorization,
                                                                Core.Settings,
                                                                Core.Analytics,
                                                                Core.DigitalKeyManager.Model,
                                                                Core.NativeImplementations,
                                                                ParametersToSet);

                    // The same two handlers as in the Harald branch are subscribed before the
                    // session is returned, so both values are captured whenever the session raises
                    // these events.
                    tyraSession.OnExtractedLockParametersConfiguration += (sender, lockParametersConfiguration) =>
                    {
                        ExtractedLockParametersConfiguration(lockParametersConfiguration);
                    };
                    tyraSession.OnExtractedLockProperties += (sender, lockProperties) =>
                    {
                        ExtractedLockProperties(lockProperties);
                    };

                    session = tyraSession;

                    break;

                // Any protocol other than Harald or Tyra fails here, before any session is built.
                default:
                    throw new SharedCoreException(SharedCoreErrorCode.IncompleteRequestObject, $"Unsupported Lock protocol: {lockObject.Protocol.ToString()}");
            } // switch ()

            // The session is built synchronously; Task.FromResult only fits the result to the
            // async signature of the base method.
            return Task.FromResult(session);
        } // CreateLockSession()

        private void ExtractedLockParametersConfiguration(LockParametersConfiguration lockParametersConfiguration)
        {
            Logger.Debug("AbstractLockSessionRequest", "Extracted lock-data object! Save it for response-generation");
            LockParametersConfiguration = lockParametersConfiguration;
        } // ExtractedLockParametersConfiguration()

        private void ExtractedLockProperties(LockProperties lockProperties)
        {
            Logger.Debug("AbstractLockSessionRequest", "Extracted lock-data object! Save it for response-generation");
            LockProperties = lockProperties;
        } // ExtractedLockProperties()

        /// <summary>
        /// A non-DigitalKeyException still yields a report, with Unknown and NONE as its error
        /// codes.
        /// </summary>
        internal override void CreateSessionFailedReport(System.Exception exception)
        {
            // The cast yields null for any other exception type, and the ?? fallbacks below then
            // supply Unknown and NONE.
            var digitalKeyException = exception as DigitalKeyException;

            Logger.Debug("AbstractLockSessionRequest", "Adding comm-fail report for submission to backend 'later'");

            // The failure report's LocationId is filled only when this request's object holder is
            // a location; otherwise it is sent empty.
            var submitReport = new CreateLockReportRequest(new CommunicationFailedLockReport
            {
                ErrorCode = digitalKeyException?.ErrorCode ?? (int)DigitalKeyErrorCode.Unknown,
                MinorErrorCode = digitalKeyException?.MinorErrorCode ?? DigitalKeyMinorErrorCode.NONE,
                LockId = LockId,
                LocationId = TypeOfObjectHolder == RenritoObjectHolderType.Location ? ObjectHolderId : string.Empty
            }, ClientIds.ToArray())
            {
                // The report reuses this request's token and has ImmediateSync turned off.
                Token = Token,
                ImmediateSync = false
            };

            submitReport.SetExecutingCore(Core);

            // Process is not awaited; its task is passed to ForgetOrThrow under this label, so the
            // method returns without waiting for the report.
            submitReport.Process().ForgetOrThrow("CreateSessionFailedReport");
        } // CreateSessionFailedReport()

        protected override async Task<LockParametersResponse> CreateResponse()
        {
            Logger.Info(DEBUG_TAG, "Creating lock-param response");
            // The base builds the response first, and the two extracted values are then set on it.
            var response = await base.CreateResponse();

            response.LockParametersConfiguration = LockParametersConfiguration;
            response.LockProperties = LockProperties;

            // A Get never touches the stored lock or sends a battery report, and neither does a
            // Set that leaves HasBattery null.
            if (Type == LockParametersRequestType.Set)
            {
                // These parameters have been modified. Update our version
                if (HasBattery.HasValue)
                {
                    // Reloads the stored lock by LockId, changes only its BatteryPowered flag and
                    // stores it again before reporting.
                    var lockObject = await Core.DigitalKeyManager.Model.GetLockByObjectId(LockId);
                    lockObject.BatteryPowered = HasBattery.Value;
                    await Core.DigitalKeyManager.Model.StoreLock(lockObject);

                    // Unlike the failure report, this one is sent with no client ids and an empty
                    // LocationId. It is awaited, so its errors surface from CreateResponse.
                    var report = new CreateLockReportRequest(new IsBatteryPoweredLockReport
                    {
                        IsBatteryPowered = HasBattery.Value,
                        LockId = LockId,
                        LocationId = string.Empty
                    }, new string[0])
                    {
                        Token = Token
                    };

                    report.SetExecutingCore(Core);

                    await report.Process();
                } // if ()
            } // if ()

            return response;
        } // CreateResponse()
    } // LockParametersRequest
} // DalviDex.AssistedLiving.DigitalKey.Request
