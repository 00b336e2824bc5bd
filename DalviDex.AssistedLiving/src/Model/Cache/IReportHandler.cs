/*
 * Describes report submission: send one report with optional immediate sync, sync all unsubmitted
 * reports, and report whether a submission task is active.
 */
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model.Reports;

namespace DalviDex.AssistedLiving.Model.Cache
{
    public interface IReportHandler
    {
        bool ReportSubmissionTaskActive { get; }

        Task SubmitReport(Report report, bool attemptImmediateSync);

        Task SyncAllUnsubmittedReports();
    }
}
