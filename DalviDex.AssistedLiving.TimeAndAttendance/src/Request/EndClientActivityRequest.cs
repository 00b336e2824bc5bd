/*
 * Ends a performed client activity: it loads the activity by id, stamps the end time, receipt type
 * and receipt device id, and sets it to Ended. It then acts on the receipt kind, either
 * controlling a lock and awaiting the result or starting a tag report without awaiting it. If the
 * activity came from a plan, the planned record is marked completed with the same state before the
 * performed record is stored. The lock sub-request is kept in a field so that IsCancellable and
 * Cancel can reach it while it runs.
 */
using SharedCore.Helpers;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Response;
using SharedCore.Time;
using SharedResources.Resources;
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    public class EndClientActivityRequest : AbstractEndActivityRequest
    {
        private const String DEBUG_TAG = "EndClientActivityRequest";

        /// <summary>
        /// Assigned only inside ControlLock, so it stays null for non-lock receipts; IsCancellable
        /// then returns false and Cancel has nothing to forward to.
        /// </summary>
        private ControlClientLockRequest ControlRequest;

        public string ClientActivityId { get; set; } = string.Empty;

        public RenritoObjectType RecieptType { get; set; }
        public string RecieptIdentifier { get; set; } = string.Empty;

        public DateTime? EndTime { get; set; }
        public LockControlRequestType? LockControlType { get; set; }

        /// <summary>
        /// Lock receipts need the lock controller and NFC tags need NFC; Bluetooth tags and every
        /// other receipt type declare no dependency.
        /// </summary>
        public override RequestDependency[] GetRequestDependencies()
        {
            if (RecieptType == RenritoObjectType.Lock)
            {
                return new RequestDependency[1]{RequestDependency.LockController };
            }
            else if (RecieptType == RenritoObjectType.NFCTag)
            {
                return new RequestDependency[1] { RequestDependency.NFC };
            }

            return new RequestDependency[0];
        }


        protected async override Task<EndActivityResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Requested end of ClientActivity, ClientActivityId: {ClientActivityId}");

            EndActivityResponse response = new EndActivityResponse();

            // A missing activity aborts the request before any field is changed, any lock is
            // controlled or anything is stored.
            PerformedClientActivity? clientActivity = await Core.TimeAndAttendance.Model.GetPerformedClientActivityById(ClientActivityId);
            if (clientActivity == null)
            {
                throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingClientActivity);
            }

            // A supplied EndTime is converted with ToUniversalTime, which treats an Unspecified
            // kind as local time; with no EndTime the current UTC time from TimeManager is used.
            clientActivity.EndTime = EndTime.HasValue ? (EndTime.Value.ToUniversalTime()) : TimeManager.GetTimeUTC();
            clientActivity.EndActivityReceiptType = RecieptType;
            clientActivity.EndActivityReceiptDeviceId = RecieptIdentifier;

            //Update to final state in this request.
            clientActivity.CurrentState = ActivityState.Ended;

            Logger.Info(DEBUG_TAG, $"Reciept is {RecieptType}, With Identifier: {RecieptIdentifier.MaskWithStars()}");

            //Controlling belonging lock
            if (RecieptType == RenritoObjectType.Lock) //If reciept is lock
            {
                // This call is awaited and throws on failure or cancellation, so in that case
                // neither the planned nor the performed activity is stored.
                response.LockControlResponse = await ControlLock(clientActivity.ClientId);
            }
            //Creating report about whoom as clocked out on metiot
            else if (RecieptType == RenritoObjectType.NFCTag)
            {
                CreateReportRequest reportRequest = new CreateReportRequest(new WentNFCReport()
                {
                    ClientId = clientActivity.ClientId,
                    NFCId = RecieptIdentifier,

                    OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId,
                    ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId,
                    MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId),
                });
                reportRequest.Token = Token;
                reportRequest.SetExecutingCore(Core);
                // Process is not awaited, so ending the activity does not wait for the report; the
                // report is sent with this request's own Token.
                reportRequest.Process().ForgetOrThrow("ProcessRequest");
            }
            //Creating report about whoom as clocked out on bluetooth metiot
            else if (RecieptType == RenritoObjectType.BluetoothTag)
            {
                // Same flow as the NFC branch, but the report carries the identifier as
                // BluetoothTagId.
                CreateReportRequest reportRequest = new CreateReportRequest(new WentBluetoothTagReport()
                {
                    ClientId = clientActivity.ClientId,
                    BluetoothTagId = RecieptIdentifier,

                    OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId,
                    ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId,
                    MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId),
                });
                reportRequest.Token = Token;
                reportRequest.SetExecutingCore(Core);
                reportRequest.Process().ForgetOrThrow("ProcessRequest");
            }

            //If ClientActivity was planned one, we need to update its state as well.
            if (clientActivity.IsPrePlanned && !string.IsNullOrEmpty(clientActivity.PlannedId))
            {
                // Reached only when IsPrePlanned is set and PlannedId is non-empty; a pre-planned
                // activity with an empty PlannedId skips this update.
                Logger.Info(DEBUG_TAG, $"ClientActivity is Planned, PlannedClientActivityId: {clientActivity.PlannedId}");

                PlannedClientActivity? plannedClientActivity = await Core.TimeAndAttendance.Model.GetPlannedClientActivityById(clientActivity.PlannedId);
                if (plannedClientActivity == null)
                {
                    // By this point the lock may already have been controlled or a report started,
                    // but the performed activity has not yet been stored.
                    throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingPlannedClientActivity);
                }
                plannedClientActivity.IsCompleted = true;
                // Copies Ended from the performed activity, so both records end up in the same
                // state.
                plannedClientActivity.CurrentState = clientActivity.CurrentState;
                // The planned record is stored first, so it is already saved as completed if
                // storing the performed activity below throws.
                await Core.TimeAndAttendance.Model.StorePlannedClientActivity(plannedClientActivity);
            }

            await Core.TimeAndAttendance.Model.StorePerformedClientActivity(clientActivity);

            Logger.Info(DEBUG_TAG, $"Successfully marked ClientActivity as ended, ClientActivityID: {clientActivity.ObjectId}");

            return response;
        }

        /// <summary>
        /// Builds a ControlClientLockRequest for the single client and the lock named by
        /// RecieptIdentifier, runs it, and turns a failed or cancelled outcome into a
        /// DigitalKeyException.
        /// </summary>
        private async Task<LockControlResponse> ControlLock(String clientId)
        {

            Logger.Info(DEBUG_TAG, $"Attempting to Control a lock as a reciept, ClientID: {clientId} LockID: {RecieptIdentifier} ControlType: {LockControlType}");

            // A lock receipt requires an explicit control type; without one, no lock request is
            // created and ControlRequest stays as it was.
            if (LockControlType == null || !LockControlType.HasValue)
            {
                throw new MissingMemberException("Missing LockControlType");
            }

            //Controlling lock with the requested control type.
            ControlRequest = new ControlClientLockRequest();
            ControlRequest.ClientIds.Add(clientId);
            ControlRequest.LockId = RecieptIdentifier;
            // Uses the core token from settings, unlike the report requests, which reuse this
            // request's Token.
            ControlRequest.Token = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.CoreToken);
            ControlRequest.Type = LockControlType.Value;

            ControlRequest.SetExecutingCore(Core);

            LockControlResponse response = await ControlRequest.Process();

            // The failure is mapped to an error code by control type; a failed control whose type
            // is neither Lock nor Unlock passes this check and goes on to the cancellation check.
            if (!response.LockEngineControlSuccessfull)
            {
                if (ControlRequest.Type == LockControlRequestType.Lock)
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.ClientLockingFailed);
                }
                else if (ControlRequest.Type == LockControlRequestType.Unlock)
                {
                    throw new DigitalKeyException(DigitalKeyErrorCode.ClientUnLockingFailed);
                }
            }

            // Checked after the success check, so a response that both failed and was cancelled
            // for a Lock reports ClientLockingFailed rather than RequestCancelled.
            if (response.HasBeenCancelled)
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.RequestCancelled);
            }

            Logger.Info(DEBUG_TAG, $"Lock operation successfull, Reciept created for ClientID: {clientId} LockID: {RecieptIdentifier} ControlType: {LockControlType}");
            return response;
        }

        /// <summary>
        /// Cancellable only once the lock sub-request exists and reports itself cancellable, that
        /// is, only during lock receipts.
        /// </summary>
        public override bool IsCancellable()
        {
            return ControlRequest != null && ControlRequest.IsCancellable();
        }

        public override bool Cancel()
        {
            // Status and forwarding happen only when the base class accepts the cancellation; the
            // lock sub-request is cancelled too if one was created, and its own result is ignored.
            if (base.Cancel())
            {
                UpdateStatus(SharedResource.TextAborting);

                if (ControlRequest != null)
                {
                    ControlRequest.Cancel();
                }
                return true;
            }
            return false;
        }
    }
}
