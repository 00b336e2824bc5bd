/*
 * Queues reports for delivery to a server and drains that queue. SubmitReport first stores each
 * report through the StoreReport hook. If the caller asks for it and the server is reported
 * CONNECTED, it then calls SyncAllUnsubmittedReports. That method uses ReportSubmissionTaskActive
 * to turn away overlapping runs. It fetches the stored reports and submits them oldest first on a
 * thread-pool task, deleting each one once it is submitted or once its failure counts as
 * unrecoverable. Subclasses supply storage and transport through the four abstract hooks.
 */
using System;
using System.Threading.Tasks;
using SharedCore.Exceptions;
using SharedCore.Logging;
using SharedCore.Server;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Server;

namespace DalviDex.AssistedLiving.Model.Cache
{
    
    public abstract class AbstractReportHandler : IReportHandler
    {
        
        private readonly string DEBUG_TAG = "AbstractReportHandler";
        /// <summary>
        /// Checked once before an immediate sync and again at the start of each sync run.
        /// </summary>
        private readonly IConnectionStatusManager connectionStatus;
        
        
        protected AbstractReportHandler(IConnectionStatusManager connectionStatusManager)
        {
            connectionStatus = connectionStatusManager;
        }

        /// <summary>
        /// True while a sync run is in progress; a call that finds it set only logs a warning and
        /// returns.
        /// </summary>
        public bool ReportSubmissionTaskActive { get; private set; }

        public async Task SubmitReport(Report report, bool attemptImmediateSync)
        {
            Logger.Info(Config.TAG, "Time to create report; " + report + " (sync immediate = " + attemptImmediateSync + ")");
            // Cleared before storing, so the stored copy starts out as not submitted.
            report.Submitted = false;
            
            // Store report -- both for resilience and if the sync cannot be performed, it is 
            // taken care of by the sync thread automatically.
            await StoreReport(report);
            // Because of the short-circuit, the connection is only queried when an immediate sync
            // is requested; otherwise the stored report waits for a later
            // SyncAllUnsubmittedReports call.
            if (attemptImmediateSync && await connectionStatus.GetConnectionStatus<ServerConnection>(true) == ServerConnectionState.CONNECTED)
            {
                await SyncAllUnsubmittedReports();
            }
        }

        public async Task SyncAllUnsubmittedReports()
        {
            Logger.Debug(Config.TAG, "Sync ALL unsubmitted reports!");
            if (!ReportSubmissionTaskActive)
            {
                Logger.Debug(Config.TAG, "Sync thead NOT active!");
                ReportSubmissionTaskActive = true;
                try
                {
                // The task is awaited, so the caller resumes only after the whole run, including
                // every retry pass, has finished.
                await Task.Run(async () =>
                {
                    ReportCollection<Report> unsubmittedReports = await GetAllUnsubmittedReports();
                    // Orders by Created ascending, so the oldest pending report is sent first.
                    unsubmittedReports.Sort(delegate (Report r1, Report r2)
                    {
                        return DateTime.Compare(r1.Created, r2.Created);
                    });

                    if (unsubmittedReports.Count > 0)
                    {
                        int nbrOfSubmittedReports = 0;
                        // Connectivity is checked once per run, not before each pass or each
                        // report.
                        ServerConnectionState state = await connectionStatus.GetConnectionStatus<ServerConnection>(true);
                        if (state == ServerConnectionState.CONNECTED)
                        {
                            Logger.Debug(Config.TAG, "We're online -- proceed wth sync thread");
                            // Each pass repeats while it submitted at least one report and some
                            // remain. For example, if 2 of 5 succeed and 3 fail with connection
                            // errors, those 3 are fetched and tried again; a pass with no
                            // successes ends the run.
                            do
                            {
                                Logger.Info(Config.TAG, "Starting submission of " + unsubmittedReports.Count + " reports");
                                nbrOfSubmittedReports = 0;
                                foreach (Report unsubmittedReport in unsubmittedReports)
                                {
                                   
                                    try
                                    {
                                        await SyncUnsubmittedReport(unsubmittedReport);
                                        // Counted before deletion; deleting keeps the report out
                                        // of the next fetch.
                                        nbrOfSubmittedReports++;
                                        await DeleteReport(unsubmittedReport);
                                    }
                                    catch (SharedCoreException ex)
                                    {
                                        // These five codes are treated as temporary, so the report
                                        // stays in storage for a later pass or run.
                                        if (ex.GetEnumErrorCode() == SharedCoreErrorCode.BAD_INFORMATION || ex.GetEnumErrorCode() == SharedCoreErrorCode.SERVER_SIDE_EXCEPTION
                                            || ex.GetEnumErrorCode() == SharedCoreErrorCode.SERVER_INVALID_RESPONSE || ex.GetEnumErrorCode() == SharedCoreErrorCode.SERVER_CONNECTION_ERROR
                                            || ex.GetEnumErrorCode() == SharedCoreErrorCode.SERVER_INTERNAL_ERROR)
                                        {
                                            // In the case of connection problems, the submission will be retried.
                                            Logger.Info(Config.TAG, $"Failed to submit lock report to backend. Due to: {ex.Message}.");
                                        }
                                        else
                                        {
                                            // Others, the report will be deleted.
                                            Logger.LogFatal(DEBUG_TAG, $"Unrecoverable exception when reporting report: {unsubmittedReport} Exception is: {ex}, Report will be deleted", ex);
                                            await DeleteReport(unsubmittedReport);
                                        }
                                    }
                                    catch (Exception ex)
                                    {
                                        // Any exception that is not a SharedCoreException also
                                        // causes the report to be dropped.
                                        Logger.LogFatal(Config.TAG, "Unknown generic exception while submitting report -- should not happen; Report will be deleted" + ex.Message, ex);
                                        await DeleteReport(unsubmittedReport);
                                    }
                                }

                                // Re-read from storage so the next pass sees only the reports
                                // still pending.
                                unsubmittedReports = await GetAllUnsubmittedReports();
                            } while (nbrOfSubmittedReports > 0 && unsubmittedReports.Count > 0);
                        
                        }
                        else
                        {
                            Logger.Debug(Config.TAG, "Unable to submit reports: Server is not reachable");
                        }
                    }
                    else
                    {
                        Logger.Debug(Config.TAG, "No found reports to submit");
                    }

                    ReportSubmissionTaskActive = false;
                    Logger.Debug(Config.TAG, "Submit thread finished!");
                });
                }
                finally
                {
                    // Runs even if a hook throws out of the task, so later calls are not turned
                    // away.
                    ReportSubmissionTaskActive = false;
                }
            }
            else
            {
                Logger.Warn(Config.TAG, "Sync thread already running");
            }
        }

        protected abstract Task<ReportCollection<Report>> GetAllUnsubmittedReports();

        protected abstract Task<bool> SyncUnsubmittedReport(Report report);

        protected abstract Task StoreReport(Report report);

        protected abstract Task DeleteReport(Report report);
    }
}
