/*
 * Base for report-creating requests under an activated license: ProcessRequest stamps the report
 * given to the constructor with the current UTC time and a new GUID object id, then completes at
 * once with an empty response.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Request;
using SharedCore.Time;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.Request
{
    public abstract class
        AbstractCreateReportRequest<C> : AbstractActivatedLicenseRequest
        <CreateReportResponse
            ,
            C
        >
        where C :
        IAssistedLivingSupportedCore
    {
        protected readonly Report report;

        public bool ImmediateSync { get; set; } = true;

        protected AbstractCreateReportRequest(Report report)
        {
            this.report = report;
        }

        protected override Task<CreateReportResponse> ProcessRequest()
        {
            // Changes the shared report instance itself, so the caller's object carries these
            // values.
            report.Created = TimeManager.GetTimeUTC();
            report.ObjectId = Guid.NewGuid().ToString();
            return Task.FromResult(new CreateReportResponse());
        }
    }
}
