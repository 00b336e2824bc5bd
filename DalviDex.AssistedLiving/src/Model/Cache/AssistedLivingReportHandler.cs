/*
 * Connects the abstract report queue to concrete storage and transport. Storing, deleting and
 * listing pending reports go directly to the model manager, while submission goes through the
 * server connection.
 */
using System.Threading.Tasks;
using SharedCore.Server;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Server;
using SharedCore.Exceptions;
using SharedCore.Logging;

namespace DalviDex.AssistedLiving.Model.Cache
{
    
    internal class AssistedLivingReportHandler : AbstractReportHandler
    {
        private readonly ModelManager assistedLivingModelManager;
        private readonly ServerConnection serverConnection;

        public AssistedLivingReportHandler(ModelManager modelManager, ServerConnection serverConnection, IConnectionStatusManager connectionStatusManager) : base(connectionStatusManager)
        {
            assistedLivingModelManager = modelManager;
            this.serverConnection = serverConnection;
        }

        #region implemented abstract members of AbstractReportHandler

        /// <summary>
        /// Returns the model manager's task without awaiting it, so any failure appears where the
        /// base class awaits this hook.
        /// </summary>
        protected override Task StoreReport(DalviDex.AssistedLiving.Model.Reports.Report report)
        {
            return assistedLivingModelManager.StoreReport(report);
        }

        protected override Task DeleteReport(DalviDex.AssistedLiving.Model.Reports.Report report)
        {
            return assistedLivingModelManager.RemoveReport(report);
        }

        protected override Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            return assistedLivingModelManager.GetAllUnsubmittedReports();
        }

        /// <summary>
        /// Exceptions from SubmitReport pass up to the base loop, which picks retry or deletion by
        /// error code. The second log line is reached only if the call returns.
        /// </summary>
        protected override async Task<bool> SyncUnsubmittedReport(Report report)
        {
            Logger.Info(Config.TAG, "Submitting unsubmitted report " + report);
            bool retVal = false;
            retVal = await serverConnection.SubmitReport(report);
            Logger.Info(Config.TAG, "Submitted report to backend " + report);

            return retVal;
        }

        #endregion
    }
}
