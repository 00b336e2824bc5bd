/*
 * Connects the shared report handling to the digital key storage and server. The store, delete and
 * fetch overrides pass straight through to the ModelManager. The sync override also loads the
 * clients linked to the report and submits both together. The connection status manager goes to
 * the base class, and the model manager and server connection are kept for the overrides.
 */
using System.Threading.Tasks;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;
using DalviDex.AssistedLiving.DigitalKey.Server;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Cache
{
    /// <summary>
    /// Keeps lock reports in the digital key tables and sends them, with the clients linked to
    /// each, through the digital key server connection.
    /// </summary>
    internal class DigitalKeyReportHandler : AbstractReportHandler
    {
        private const string DEBUG_TAG = "DigitalKeyReportHandler";

        private readonly ModelManager modelManager;
        private readonly ServerConnection serverConnection;

        public DigitalKeyReportHandler(ModelManager modelManager, ServerConnection serverConnection, IConnectionStatusManager connectionStatusManager) : base(connectionStatusManager)
        {
            this.modelManager = modelManager;
            this.serverConnection = serverConnection;
        }

        protected override Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            return modelManager.GetAllUnsubmittedReports();
        }

        protected override Task StoreReport(Report report)
        {
            return modelManager.StoreReport(report);
        }

        /// <summary>
        /// Removes the report together with its client links.
        /// </summary>
        protected override Task DeleteReport(Report report)
        {
            return modelManager.RemoveReport(report);
        }

        protected override async Task<bool> SyncUnsubmittedReport(Report report)
        {
            Logger.Info(DEBUG_TAG, "Submitting unsubmitted lock report " + report);

            // Client links are loaded before the submit so they go out in the same call. The
            // report is cast to LockReport, so any other Report type throws InvalidCastException
            // here.
            var lockReportClients = await modelManager.GetLockReportClientsForReport(report.ObjectId);
            bool result = await serverConnection.SubmitLockReport((LockReport)report, lockReportClients);

            Logger.Info(DEBUG_TAG, "Submitted lock report to backend " + report);

            // The server's answer is returned as is, and the second log line runs whether that
            // answer was true or false.
            return result;
        }
    }
}
