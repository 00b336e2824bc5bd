using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Request;
using DalviDex.AssistedLiving.Response;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Request
{
    /// <summary>
    /// Queues a time and attendance report (NFC or Bluetooth tag arrival or departure) and sends it
    /// when the server can be reached.
    /// </summary>
    public class CreateReportRequest : AbstractCreateReportRequest<ITimeAndAttendanceSupportedCore>
    {
        public CreateReportRequest(Report report) : base(report)
        {
        }

        protected override async Task<CreateReportResponse> ProcessRequest()
        {
            var response = await base.ProcessRequest();

            await Core.TimeAndAttendance.cacheManager.ReportHandler.SubmitReport(report, ImmediateSync);

            return response;
        }
    }
}
