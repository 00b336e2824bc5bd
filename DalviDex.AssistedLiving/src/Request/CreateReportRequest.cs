/*
 * Extends the shared report-creation request so that a created report is also submitted through
 * the assisted-living cache layer.
 */
using System;
using SharedCore.Request;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Response;
using System.Threading.Tasks;

namespace DalviDex.AssistedLiving.Request
{
    public class CreateReportRequest : AbstractCreateReportRequest<IAssistedLivingSupportedCore>
    {
        public CreateReportRequest(Report report) : base(report)
        {
        }

        protected override async Task<CreateReportResponse> ProcessRequest()
        {
            var response = await base.ProcessRequest();

            // Runs only after the base processing completes, and the inherited ImmediateSync flag
            // is passed through unchanged.
            await Core.AssistedLivingManager.cacheManager.ReportHandler.SubmitReport(report, ImmediateSync);

            return response;
        }
    }
}
