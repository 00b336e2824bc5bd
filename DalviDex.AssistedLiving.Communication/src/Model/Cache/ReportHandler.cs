/*
 * Supplies the communication-specific steps of the base report handler. Reports are stored and
 * deleted through the model manager, unsubmitted ones are listed, and one report at a time is sent
 * to the server connector. Only administration-message read-by reports are gathered, and the model
 * manager rejects any other report type.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using SharedCore.Logging;
using SharedCore.Server;

using DalviDex.AssistedLiving.Communication.Model.Reports;
using DalviDex.AssistedLiving.Communication.Server;
using DalviDex.AssistedLiving.Model.Cache;
using DalviDex.AssistedLiving.Model.Reports;

#endregion

namespace DalviDex.AssistedLiving.Communication.Model.Cache
{
    public class ReportHandler : AbstractReportHandler
    {
        private const string DEBUG_TAG = "ReportHandler";

        private readonly CommunicationModelManager modelManager;
        private readonly CommunicationServerConnector serverConnector;

        public ReportHandler(CommunicationModelManager modelManager, CommunicationServerConnector serverConnector, IConnectionStatusManager connectionStatusManager) : base(connectionStatusManager)
        {
            this.modelManager = modelManager;
            this.serverConnector = serverConnector;
        }

        protected override async Task DeleteReport(Report report)
        {
            await modelManager.RemoveReport(report);
        }

        protected override async Task<ReportCollection<Report>> GetAllUnsubmittedReports()
        {
            var allUnsynchronizedReports = new ReportCollection<Report>();
            allUnsynchronizedReports.AddRange(await modelManager.GetAllUnsynchronizedAdministrationMessageReadByReports());  //+ Concat whole backlog model
            // Orders reports oldest first by Created; for example, a report created at 10:00 comes
            // before one created at 10:05.
            allUnsynchronizedReports.Sort((r1, r2) => r1.Created.CompareTo(r2.Created));

            return allUnsynchronizedReports;
        }

        protected override Task StoreReport(Report report)
        {
            return modelManager.StoreReport(report);
        }

        protected override async Task<bool> SyncUnsubmittedReport(Report report)
        {
            // The null-conditional guards only the log text; a null report is still passed to
            // SubmitReport.
            Logger.Info(DEBUG_TAG, "Submitting unsubmitted report " + report?.ToString());

            bool result = await serverConnector.SubmitReport(report);
           
            // Logged whatever result the server returns. If SubmitReport throws, this line is
            // skipped and the exception propagates.
            Logger.Info(DEBUG_TAG, "Submitted report to backend " + report?.ToString());

            return result;
        }
    }
}
