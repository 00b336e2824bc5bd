/*
 * Creates a lock report and submits it. VerifyPreconditions requires an authorized session and a
 * lock id. ProcessRequest first runs the base report creation and then fills in the phone,
 * organization and user ids. It then stores one client link per given id and submits the report,
 * returning the base response.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Request;
using DalviDex.AssistedLiving.DigitalKey;
using DalviDex.AssistedLiving.DigitalKey.Exceptions;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.DigitalKey.Request
{

    public class CreateLockReportRequest : AbstractCreateReportRequest<IDigitalKeySupportedCore>
    {
        private readonly LockReport lockReport;
        /// <summary>
        /// May be null, in which case no client links are stored.
        /// </summary>
        private readonly string[] clientIds;

        public CreateLockReportRequest(LockReport lockReport, string[] clientIds) : base(lockReport)
        {
            this.lockReport = lockReport;
            this.clientIds = clientIds;
        }

        protected async override Task VerifyPreconditions()
        {
            await base.VerifyPreconditions();

            // Authorization is read from the assisted-living manager here, while the ids stamped
            // later come from the digital-key manager.
            if (!Core.AssistedLivingManager.Authorization.IsAuthorized)
            {
                throw new SharedCore.Exceptions.SharedCoreException(SharedCore.Exceptions.SharedCoreErrorCode.NotAuthorized);
            }

            if (string.IsNullOrWhiteSpace(lockReport.LockId))
            {
                throw new DigitalKeyException(DigitalKeyErrorCode.Unknown, "Invalid lock report (missing lockId?)");
            }
        }

        protected async override Task<CreateReportResponse> ProcessRequest()
        {
            // The base step runs before the ids below are set on the report.
            var response = await base.ProcessRequest();

            lockReport.MobilePhoneId = Core.Settings.GetCoreSetting<string>(SharedCore.Settings.SharedSettingTypes.DeviceId);
            lockReport.OrganizationId = Core.DigitalKeyManager.Authorization.CurrentOrganizationId;
            // ResourceId is set to the current user's id.
            lockReport.ResourceId = Core.DigitalKeyManager.Authorization.CurrentUserId;

            if (clientIds != null)
            {
                foreach (var clientId in clientIds)
                {
                    // Each client id gets its own link record keyed by the report's ObjectId; a
                    // repeated id is stored again.
                    await Core.DigitalKeyManager.Model.StoreLockReportClient(new LockReportClient
                    {
                        ClientId = clientId,
                        LockReportId = lockReport.ObjectId
                    });
                }
            }

            // Submission comes only after every client link has been stored, and ImmediateSync is
            // passed through to the report handler.
            await Core.DigitalKeyManager.cacheManager.ReportHandler.SubmitReport(lockReport, ImmediateSync);

            return response;
        }
    }
}
