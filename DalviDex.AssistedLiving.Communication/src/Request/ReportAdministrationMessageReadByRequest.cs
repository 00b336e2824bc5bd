/*
 * Handles a logged-in user's report that they have read an administration message. It stores a
 * read-by mapping for the current user, then submits a read-by report stamped with the UTC time
 * and a new GUID, and returns an empty response. The mapping is stored before the report is
 * submitted, and both awaits finish before the response is built.
 */
using System;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Authorization;
using DalviDex.AssistedLiving.Communication.Model;
using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Communication.Response;
using DalviDex.AssistedLiving.Request;
using SharedCore.Exceptions;
using SharedCore.Time;

namespace DalviDex.AssistedLiving.Communication.Request
{
    public class ReportAdministrationMessageReadByRequest : AbstractLoggedInRequest<ReportAdministrationMessageReadByResponse, IAssistedLivingCommunicationSupportedCore>
    {
        public string MessageId { get; set; } = string.Empty;

        protected override async Task<ReportAdministrationMessageReadByResponse> ProcessRequest()
        {
            // Throws COMPONENT_NOT_READY before anything is stored if the communication manager is
            // missing.
            if(Core.CommunicationManager == null)
            {
                throw new SharedCoreException(SharedCoreErrorCode.COMPONENT_NOT_READY);
            }

            AdministrationMessageReadByMapping mapping = new AdministrationMessageReadByMapping
            {
                MessageId = MessageId,
                ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId
            };

            await Core.CommunicationManager.CommunicationModelManager.StoreAdministrationMessageReadByMapping(mapping);

            AdministrationMessageReadByReport report = new AdministrationMessageReadByReport
            {
                Created = TimeManager.GetTimeUTC(),
                ObjectId = Guid.NewGuid().ToString(),
                ResourceId = Core.AssistedLivingManager.Authorization.CurrentUserId,
                MessageId = MessageId
            };

            await Core.CommunicationManager.Cache.ReportHandler.SubmitReport(report, true);

            return new ReportAdministrationMessageReadByResponse();
        }
    }
}
