/*
 * Turns a firmware-update progress notice for one lock into a lock report and submits it through a
 * nested CreateLockReportRequest. The caller sets LockId, an optional LocationId, ClientIds and
 * ReportType. VerifyPreconditions rejects a blank lock id before ProcessRequest runs.
 * ProcessRequest picks the report subtype, stamps it with device, time, organization and user
 * data, and hands it on with the same token and core. The returned response carries no data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Response;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;
using SharedCore.Exceptions;
using SharedCore.Request;
using SharedCore.Settings;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{
    public class LockFirmwareUpdateReportRequest : AbstractLoggedInRequest<LockFirmwareUpdateReportResponse, IDigitalKeySupportedCore>
    {
        public enum LockFirmwareUpdateReportType
        {
            Started = 0,
            Ended = 1,
            Aborted = 2,
            /// <summary>
            /// Start, End and Failed share the values of Started, Ended and Aborted, so the switch
            /// in ProcessRequest handles each alias exactly like its partner.
            /// </summary>
            Start = Started, End = Ended, Failed = Aborted
        } // LockFirmwareUpdateReportType

        public string LockId { get; set; } = string.Empty;
        public string LocationId { get; set; } = string.Empty;
        public List<string> ClientIds { get; set; } = new List<string>();
        public LockFirmwareUpdateReportType ReportType { get; set; }

        protected override async Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Null, empty and whitespace-only ids all fail here, and only once the base checks
            // have passed.
            if (string.IsNullOrWhiteSpace(LockId))
            {
                throw new SharedCoreException(SharedCoreErrorCode.MissingRequestObject, "LockId is required for this request");
            }
        }

        protected override async Task<LockFirmwareUpdateReportResponse> ProcessRequest()
        {
            LockReport lockReport;

            switch (ReportType)
            {
                case LockFirmwareUpdateReportType.Started:
                    lockReport = new SoftwareUpdateStartedLockReport();
                    break;

                case LockFirmwareUpdateReportType.Ended:
                    lockReport = new SoftwareUpdateEndedLockReport();
                    break;

                case LockFirmwareUpdateReportType.Aborted:
                    lockReport = new SoftwareUpdateAbortedLockReport();
                    break;

                // Reached only by a value outside 0 to 2, for example one cast from an integer.
                default:
                    throw new AssistedLivingException("Unsupported report type");
            } // switch ()

            lockReport.LockId = LockId;
            lockReport.MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedSettingTypes.DeviceId);
            lockReport.Created = TimeManager.GetTimeUTC();
            lockReport.OrganizationId = Core.AssistedLivingManager.Authorization.CurrentOrganizationId;
            lockReport.ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId;
            lockReport.LocationId = LocationId;

            // The nested request runs with this request's token and executing core. It is awaited,
            // so a failure in it comes out of ProcessRequest.
            var request = new CreateLockReportRequest(lockReport, ClientIds.ToArray())
            {
                Token = Token
            };

            request.SetExecutingCore(Core);
            await request.Process();

            return new LockFirmwareUpdateReportResponse();
        } // ProcessRequest()
    } // LockFirmwareUpdateReportRequest
} // DalviDex.AssistedLiving.DigitalKey.Request
