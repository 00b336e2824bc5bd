/*
 * Lets the shared report handling in AbstractReportHandler work on the time and attendance
 * reports. The read, store and delete overrides forward to the ModelManager, and
 * SyncUnsubmittedReport sends one report through the ServerConnection. The connection status
 * manager is passed on to the base class only.
 */
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Server;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model.Cache
{
    /// <summary>
    /// Keeps the NFC and Bluetooth tag arrival and departure reports in the time and attendance
    /// tables and sends them through the time and attendance server connection.
    /// </summary>
    internal class TimeAndAttendanceReportHandler : AbstractReportHandler
    {
        private const string DEBUG_TAG = "TimeAndAttendanceReportHandler";

        private readonly ModelManager modelManager;
        private readonly ServerConnection serverConnection;

        public TimeAndAttendanceReportHandler(ModelManager modelManager, ServerConnection serverConnection, IConnectionStatusManager connectionStatusManager) : base(connectionStatusManager)
        {
            this.modelManager = modelManager;
            this.serverConnection = serverConnection;
        }

        /// <summary>
        /// Reports come back sorted by Created, oldest first, because
        /// ModelManager.GetAllUnsubmittedReports sorts them.
        /// </summary>
        protected override Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            return modelManager.GetAllUnsubmittedReports();
        }

        /// <summary>
        /// ModelManager.StoreReport and RemoveReport throw NotSupportedException for any report
        /// that is not one of the four time and attendance report types.
        /// </summary>
        protected override Task StoreReport(Report report)
        {
            return modelManager.StoreReport(report);
        }

        protected override Task DeleteReport(Report report)
        {
            return modelManager.RemoveReport(report);
        }

        protected override async Task<bool> SyncUnsubmittedReport(Report report)
        {
            Logger.Info(DEBUG_TAG, "Submitting unsubmitted report " + report);
            // The bool from SubmitReport is returned unchanged, and the second log line is written
            // whether it is true or false.
            bool result = await serverConnection.SubmitReport(report);
            Logger.Info(DEBUG_TAG, "Submitted report to backend " + report);
            return result;
        }
    }
}
