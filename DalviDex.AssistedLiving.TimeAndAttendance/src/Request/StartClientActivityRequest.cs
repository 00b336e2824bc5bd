/*
 * Starts a client activity for the current user: it checks the client id, builds a new ongoing
 * PerformedClientActivity, handles the receipt that proves arrival, links a planned activity when
 * one is named, and then stores the result. The receipt type picks the path. A barcode receipt
 * drives a lock through ControlClientLockRequest, and a failed open or close or a cancellation
 * ends the request before anything is stored. NFC and Bluetooth receipts send an arrival report
 * that is not awaited. The lock request is kept in a field so IsCancellable and Cancel can reach
 * it while it runs, and for planned activities each planned service is marked provided once the
 * activity is stored.
 */
using System;
using System.Net;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Request;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Exceptions;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Response;
using SharedCore.Logging;
using SharedCore.Request;
using SharedCore.Helpers;
using SharedCore.Time;

using SharedResources.Resources;

using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// Represents a request to Start a new Client Activity.
    /// </summary>
    public class StartClientActivityRequest : AbstractStartActivityRequest
    {
        private const string DEBUG_TAG = "StartClientActivityRequest";
        /// <summary>
        /// Set only by ControlLock, so it stays null unless the receipt is a barcode. IsCancellable
        /// and Cancel read it.
        /// </summary>
        private ControlClientLockRequest ControlRequest;
        public string ClientId { get; set; } = string.Empty;
        public RenritoObjectType RecieptType { get; set; }
        public string PlannedClientActivityId { get; set; } = string.Empty;
        public string RecieptIdentifier { get; set; } = string.Empty;

        /// <summary>
        /// Required when RecieptType is BarCode, because ControlLock throws MissingMemberException
        /// without it. Other receipt types ignore it.
        /// </summary>
        public LockControlRequestType? LockControlType { get; set; }

        /// <summary>
        /// When null, the current UTC time from TimeManager is used. A set value goes through
        /// ToUniversalTime, so a Local-kind value is shifted by the device offset.
        /// </summary>
        internal DateTime? StartTime { get; set; }

        public override RequestDependency[] GetRequestDependencies()
        {
            // A barcode receipt needs Bluetooth switched on and an NFC receipt needs Bluetooth
            // hardware. Every other receipt type gets an empty array.
            if (RecieptType == RenritoObjectType.BarCode)
                return new RequestDependency[] { RequestDependency.BluetoothOn };

            if (RecieptType == RenritoObjectType.NFC)
                return new RequestDependency[] { RequestDependency.BluetoothHardware };

            return new RequestDependency[0];
        }

        protected override async Task<StartActivityResponse> ProcessRequest()
        {
            Logger.Info(DEBUG_TAG, $"Requested start of ClientActivity, ClientId: {ClientId}");
            StartActivityResponse result = new StartActivityResponse();

            // Checked first, so an empty id stops the request before any lock call, report or
            // stored activity.
            if (string.IsNullOrEmpty(ClientId))
                throw new AssistedLivingException(AssistedLivingErrorCode.CannotStartActivityWithMissingClient);

            PerformedClientActivity? startedActivity = new PerformedClientActivity();
            // The "N" format gives 32 hex digits with no hyphens.
            startedActivity.ObjectId = Guid.NewGuid().ToString("N");
            startedActivity.StartTime = StartTime.HasValue ? StartTime.Value.ToUniversalTime() : TimeManager.GetTimeUTC();
            startedActivity.Status = ActivityStatus.Normal;
            startedActivity.CurrentState = ActivityState.Ongoing;

            startedActivity.ClientId = ClientId;
            startedActivity.StartActivityReceiptType = RecieptType;
            startedActivity.StartActivityReceiptDeviceId = RecieptIdentifier;

            // Starts as unplanned and is switched to true below only when the planned activity is
            // found.
            startedActivity.IsPrePlanned = false;
            startedActivity.ResourceId = Core.TimeAndAttendance.Authorization.CurrentUserId; //It's ok not to have it here.
            startedActivity.WorkshiftId = Core.TimeAndAttendance.CurrentWorkspace.ActiveWorkshift.ObjectId;
            startedActivity.OrganizationId = Core.TimeAndAttendance.Authorization.CurrentOrganizationId;
            Logger.Info(DEBUG_TAG, $"Reciept is {RecieptType}, With Identifier: {RecieptIdentifier.MaskWithStars()}");

            // Awaited, so a lock exception propagates here and nothing below runs or is stored.
            if (RecieptType == RenritoObjectType.BarCode)
                result.LockControlResponse = await ControlLock();

            else if (RecieptType == RenritoObjectType.NFC)
            {
                var reportRequest = new CreateReportRequest(new ArrivedNFCReport()
                {
                    ClientId = ClientId,
                    NFCId = RecieptIdentifier,
                    OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId,
                    ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId,
                    MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId)
                })
                {
                    Token = Token
                };

                reportRequest.SetExecutingCore(Core);
                // Started without await, so storing the activity does not wait for the report to
                // finish.
                reportRequest.Process().ForgetOrThrow();
            }

            else if (RecieptType == RenritoObjectType.Bluetooth)
            {
                var reportRequest = new CreateReportRequest(new ArrivedBluetoothTagReport()
                {
                    ClientId = ClientId,
                    BluetoothTagId = RecieptIdentifier,
                    OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId,
                    ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId,
                    MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId)
                })
                {
                    Token = Token
                };

                reportRequest.SetExecutingCore(Core);
                reportRequest.Process().ForgetOrThrow();
            }

            //If we are attempting to start a Planned ClientActivity.
            if (!string.IsNullOrEmpty(PlannedClientActivityId))
            {
                Logger.Info(DEBUG_TAG, $"ClientActivity is Planned, PlannedClientActivityId: {PlannedClientActivityId}");
                // A missing planned activity throws here, before the performed activity is stored.
                PlannedClientActivity? plannedClientActivity = await Core.TimeAndAttendance.Model.GetPlannedClientActivityById(PlannedClientActivityId);
                
                if (plannedClientActivity == null)
                    throw new TimeAndAttendanceException(TimeAndAttendanceErrorCode.MissingPlannedClientActivity);

                // The planned copy takes the Ongoing state and is saved before the performed
                // activity. A failure in any later step leaves it saved as Ongoing.
                plannedClientActivity.CurrentState = startedActivity.CurrentState;
                await Core.TimeAndAttendance.Model.StorePlannedClientActivity(plannedClientActivity);

                startedActivity.IsPrePlanned = true;
                startedActivity.Name = plannedClientActivity.Name;
                startedActivity.Description = plannedClientActivity.Description;
                startedActivity.PlannedId = plannedClientActivity.ObjectId;
                startedActivity.PlannedStartTime = plannedClientActivity.StartTime;
                startedActivity.PlannedEndTime = plannedClientActivity.EndTime;
            }

            // Stored before the planned services are started, because their requests carry this
            // activity's ObjectId.
            await Core.TimeAndAttendance.Model.StorePerformedClientActivity(startedActivity);

            if (startedActivity.IsPrePlanned)
                await StartAllPlannedServices(startedActivity);

            // Records the client in the current user's LastVisited convenience list on every
            // successful start, planned or not.
            await Core.AssistedLivingManager.Model.AddToClientConvenienceList(Core.AssistedLivingManager.Authorization.CurrentUserId, ClientId, ClientConvenienceListType.LastVisited);

            Logger.Info(DEBUG_TAG, $"Successfully started ClientActivity with ID: {startedActivity.ObjectId}");
            // Always Ongoing at this point, since CurrentState is set once above and not changed.
            result.NewActivityState = startedActivity.CurrentState;
            return result;
        }

        private async Task StartAllPlannedServices(PerformedClientActivity clientActivity)
        {
            Logger.Info(DEBUG_TAG, $"Attempting to start all PlannedServices, PlannedClientActivityId: {PlannedClientActivityId}");
            // The planned services are read through the performed activity, which now carries
            // PlannedId.
            ServiceCollection plannedServices = await clientActivity.GetPlannedServices(Core.TimeAndAttendance.Model, false);
            
            // Services are processed one at a time and each request is awaited. If one throws, the
            // remaining services are skipped and the ones already set stay set.
            foreach(Service s in plannedServices)
            {
                SetProvidedServiceRequest setProvidedReq = new SetProvidedServiceRequest();
                setProvidedReq.SetExecutingCore(Core);
                setProvidedReq.ClientActivityId = clientActivity.ObjectId;
                setProvidedReq.ServiceId = s.ObjectId;
                // Uses the CoreToken setting rather than this request's own Token, which the
                // arrival reports use.
                setProvidedReq.Token = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.CoreToken);

                await setProvidedReq.Process();
            }
        }

        private async Task<LockControlResponse> ControlLock()
        {
            Logger.Info(DEBUG_TAG, $"Attempting to Control a lock as a reciept, ClientID: {ClientId} LockID: {RecieptIdentifier} ControlType: {LockControlType}");

            if (LockControlType == null || LockControlType == null)
                throw new MissingMemberException("Missing LockControlType");

            // Assigned to the field before Process is awaited, so a Cancel that arrives during the
            // lock operation can forward to it.
            ControlRequest = new ControlClientLockRequest();
            ControlRequest.ClientIds.Add(ClientId);
            ControlRequest.LockId = RecieptIdentifier;
            ControlRequest.Token = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.CoreToken);
            ControlRequest.Type = LockControlType.Value;
            ControlRequest.SetExecutingCore(Core);
            var result = await ControlRequest.Process();
            // Only Unlock and Lock map to errors. A failure for any other control type falls
            // through to the cancellation check.
            if (!result.LockEngineControlSuccessfull)
            {
                if (ControlRequest.Type == LockControlRequestType.Unlock)
                    throw new DigitalKeyException(DigitalKeyErrorCode.CouldNotOpenLock);

                if (ControlRequest.Type == LockControlRequestType.Lock)
                    throw new DigitalKeyException(DigitalKeyErrorCode.CouldNotCloseLock);
            }

            // Checked after the failure check, so a failed Unlock that was also cancelled reports
            // CouldNotOpenLock.
            if (result.HasBeenCancelled)
                throw new DigitalKeyException(DigitalKeyErrorCode.OperationCancelled);

            Logger.Info(DEBUG_TAG, $"Lock operation successfull, Reciept created for ClientID: {ClientId} LockID: {RecieptIdentifier} ControlType: {LockControlType}");
            return result;
        }

        public override bool IsCancellable()
        {
            // False whenever no lock request has been created, so NFC, Bluetooth and other
            // receipts never report as cancellable here.
            return ControlRequest != null && ControlRequest.IsCancellable();
        }

        public override bool Cancel()
        {
            // The status update and the forwarded cancel happen only when the base class accepts
            // the cancel. Otherwise false is returned and nothing changes.
            if (base.Cancel())
            {
                UpdateStatus(SharedResource.TextAborting, false);

                if (ControlRequest != null)
                    ControlRequest.Cancel();

                return true;
            }
            return false;
        }
    }
}
