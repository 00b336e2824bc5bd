using SharedCore.Logging;
using SQLite;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.Model.Reports;
using DalviDex.AssistedLiving.Storage.SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Reports;
using Xamarin.Forms;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage
{
    internal partial class SQLiteStorage : DigitalKey.Storage.SQLiteStorage
    {
        /// <summary>
        /// Gets all PlannedClientActivityComments matching the plannedClientActivity id.
        /// </summary>
        /// <param name="plannedClientActivityId">The id of the plannedClientActivity to use a filter.</param>
        /// <returns>A collection of all matching PlannedClientActivityComments</returns>
        internal Task<PlannedClientActivityCommentCollection> GetPlannedClientActivityCommentsByPlannedClientActivityId(string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, "Getting PlannedActivityComments by ClientActivityId " + plannedClientActivityId,
                "GetPlannedClientActivityCommentsByPlannedClientActivityId");
            return storage.FindAndExtractObjects<SQLitePlannedClientActivityComment, PlannedClientActivityComment, PlannedClientActivityCommentCollection>
                (comment => comment.PlannedClientActivityId == plannedClientActivityId);
        }

        // Store Service //

        /// <summary>
        /// Gets all planned services of a planned client activity.
        /// </summary>
        /// <param name="plannedClientActivityId">The id of the planned client activity.</param>
        /// <returns>A collection of planned services</returns>
        internal async Task<PlannedServiceCollection> GetPlannedServicesByPlannedClientActivityId(string plannedClientActivityId)
        {
            return await storage.FindAndExtractObjects
                <SQLitePlannedService, PlannedService, PlannedServiceCollection>
                (service => service.PlannedClientActivityId == plannedClientActivityId);
        }

        /// <summary>
        /// Returns every stored activity note type.
        /// </summary>
        internal Task<ActivityNoteTypeCollection> GetAllActivityNoteTypes()
        {
            Logger.Debug(DEBUG_TAG, "Getting all activity notetypes", "GetAllActivityNoteTypes", 373);
            // A null filter asks for every row of the table rather than a filtered subset.
            return storage.FindAndExtractObjects
            <SQLiteActivityNoteType, ActivityNoteType, ActivityNoteTypeCollection>(null);
        }

        /// <summary>
        /// Looks up one note by its object id; what comes back when no row matches depends on
        /// FindAndExtractObject.
        /// </summary>
        internal Task<ActivityNote> GetActivityNoteById(string objectId)
        {
            return storage.FindAndExtractObject
            <SQLiteActivityNote, ActivityNote>(objectId);
        }

        /// <summary>
        /// Returns all notes whose ActivityId equals the given id.
        /// </summary>
        internal Task<ActivityNoteCollection> GetActivityNotesByActivityId(string activityId)
        {
            Logger.Debug(DEBUG_TAG, "Getting activity notes for activity id " + activityId, "GetActivityNotesByActivityId", 391);
            return storage.FindAndExtractObjects
            <SQLiteActivityNote, ActivityNote, ActivityNoteCollection>(sqlNote => sqlNote.ActivityId == activityId);
        }

        /// <summary>
        /// Looks up one performed client activity by its object id.
        /// </summary>
        internal Task<PerformedClientActivity> GetPerformedClientActivityById(string clientActivityId)
        {
            Logger.Debug(DEBUG_TAG, "Getting client activity with id " + clientActivityId,
                "GetPerformedClientActivityById");
            return storage.FindAndExtractObject
            <SQLitePerformedClientActivity, PerformedClientActivity>(clientActivityId);
        }

        /// <summary>
        /// Returns every performed client activity recorded for the given workshift.
        /// </summary>
        internal Task<PerformedClientActivityCollection> GetPerformedClientActivitiesByWorkshiftId(string workshiftId)
        {
            Logger.Debug(DEBUG_TAG, "Getting client activities for workshift id " + workshiftId,
                "GetPerformedClientActivitiesByWorkshiftId");
            return storage.FindAndExtractObjects
            <SQLitePerformedClientActivity, PerformedClientActivity, PerformedClientActivityCollection>
            (activity => activity.WorkshiftId == workshiftId);
        }

        /// <summary>
        /// Looks up one performed resource activity by its object id.
        /// </summary>
        internal Task<PerformedResourceActivity> GetPerformedResourceActivityById(string resourceActivityId)
        {
            Logger.Debug(DEBUG_TAG, "Getting preformed resource activity with id " + resourceActivityId,
                "GetPerformedResourceActivityById");
            return storage.FindAndExtractObject
            <SQLitePerformedResourceActivity, PerformedResourceActivity>(resourceActivityId);
        }

        /// <summary>
        /// Returns every performed resource activity recorded for the given workshift.
        /// </summary>
        internal Task<PerformedResourceActivityCollection> GetPerformedResourceActivitiesByWorkshiftId(string workshiftId)
        {
            Logger.Debug(DEBUG_TAG, "Getting performed resource activities for workshift id " + workshiftId,
                "GetPerformedResourceActivitiesByWorkshiftId");
            return storage.FindAndExtractObjects
            <SQLitePerformedResourceActivity, PerformedResourceActivity, PerformedResourceActivityCollection>
            (activity => activity.WorkshiftId == workshiftId);
        }

        /// <summary>
        /// Stores one performed workshift; a stored one with the same id is updated.
        /// </summary>
        internal async Task<bool> StoreWorkshift(PerformedWorkshift workshift)
        {
            Logger.Debug(DEBUG_TAG, "Storing workshift with id " + workshift.ObjectId, "StoreWorkshift");
            return await storage.InsertOrUpdateObject<SQLitePerformedWorkshift, PerformedWorkshift>(workshift) != null;
        }

        /// <summary>
        /// Looks up one performed workshift by its own object id.
        /// </summary>
        internal Task<PerformedWorkshift> GetWorkshiftById(string workshiftId)
        {
            Logger.Debug(DEBUG_TAG, "Getting workshift with id " + workshiftId,
                "GetWorkshiftById");
            return storage.FindAndExtractObject
            <SQLitePerformedWorkshift, PerformedWorkshift>(workshiftId);
        }

        /// <summary>
        /// Finds the performed workshift linked to a planned workshift through PlannedId. If
        /// several rows share that PlannedId, which one comes back depends on FindAndExtractObject.
        /// </summary>
        internal Task<PerformedWorkshift> GetWorkshiftByPlannedWorkshiftId(string plannedWorkshiftId)
        {
            Logger.Debug(DEBUG_TAG, "Getting workshift with PlannedWorkshiftId " + plannedWorkshiftId,
                "GetWorkshiftByPlannedWorkshiftId");
            return storage.FindAndExtractObject
            <SQLitePerformedWorkshift, PerformedWorkshift>(workshift => workshift.PlannedId == plannedWorkshiftId);
        }

        /// <summary>
        /// Returns all performed workshifts of one resource.
        /// </summary>
        internal Task<WorkshiftCollection> GetWorkshiftsByResourceId(string resourceId)
        {
            Logger.Debug(DEBUG_TAG, "Getting workshifts for resource id " + resourceId,
                "GetWorkshiftsByResourceId");

            return storage.FindAndExtractObjects<SQLitePerformedWorkshift, PerformedWorkshift, WorkshiftCollection>
            (workshift => workshift.ResourceId == resourceId);
        }

        /// <summary>
        /// A workshift counts as not fully reported while either its start or its end has not been
        /// reported. For example, a shift with StartReported true and EndReported false is still
        /// returned.
        /// </summary>
        internal Task<WorkshiftCollection> GetWorkshiftsNotFullyReported()
        {
            Logger.Debug(DEBUG_TAG, "Getting workshifts not fully reported ",
                "GetWorkshiftsNotFullyReported");

            return storage.FindAndExtractObjects<SQLitePerformedWorkshift, PerformedWorkshift, WorkshiftCollection>
            (workshift => workshift.StartReported == false || workshift.EndReported == false);
        }

        /// <summary>
        /// Returns every stored workshift.
        /// </summary>
        internal Task<WorkshiftCollection> GetAllWorkshifts()
        {
            Logger.Debug(DEBUG_TAG, "Getting all workshifts", "GetAllWorkshifts");
            // The null filter returns the whole table.
            return storage.FindAndExtractObjects<SQLitePerformedWorkshift, PerformedWorkshift, WorkshiftCollection>(null);
        }

        /// <summary>
        /// Stores one provided service; a stored one with the same id is updated.
        /// </summary>
        internal async Task<bool> StoreProvidedService(ProvidedService providedService)
        {
            Logger.Debug(DEBUG_TAG, "Storing provided service with id " + providedService.ObjectId, "StoreProvidedService");
            return await storage.InsertOrUpdateObject<SQLiteProvidedService, ProvidedService>(providedService) != null;
        }

        /// <summary>
        /// Returns a single provided service, despite the plural in the method name.
        /// </summary>
        internal Task<ProvidedService> GetProvidedServicesById(string providedServiceId)
        {
            Logger.Debug(DEBUG_TAG, "Getting provided service with id " + providedServiceId,
                "GetProvidedServicesById");
            return storage.FindAndExtractObject
            <SQLiteProvidedService, ProvidedService>(providedServiceId);
        }

        /// <summary>
        /// Returns the provided services recorded for one client activity.
        /// </summary>
        internal Task<ProvidedServiceCollection> GetProvidedServicesByClientActivityId(string clientActivityId)
        {
            Logger.Debug(DEBUG_TAG, "Getting provided services for client activity id " + clientActivityId,
                "GetProvidedServicesByClientActivityId");
            return storage.FindAndExtractObjects
            <SQLiteProvidedService, ProvidedService, ProvidedServiceCollection>
            (service => service.ClientActivityId == clientActivityId);
        }

        /// <summary>
        /// Gets the ArrivedNFCReport with the given Id from the database.
        /// </summary>
        /// <param name="id">The id of the report to get.</param>
        /// <returns>The matching ArrivedNFCReport.</returns>
        internal Task<ArrivedNFCReport> GetArrivedNFCReportByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteArrivedNFCReport, ArrivedNFCReport>(id);
        }

        /// <summary>
        /// Tries to delete a ArrivedNFCReport in the database.
        /// </summary>
        /// <param name="id">The id of the ArrivedNFCReport to delete</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> RemoveArrivedNFCReportByObjectId(string id)
        {
            // The delete count is ignored, so true is returned even when no report with this id
            // existed.
            await storage.FindAndRemoveObjects<SQLiteArrivedNFCReport, ArrivedNFCReport>(report => report.ObjectId == id);
            return true;
        }

        /// <summary>
        /// Gets the WentNFCReport with the given Id from the database.
        /// </summary>
        /// <param name="id">The id of the report to get.</param>
        /// <returns>The matching WentNFCReport.</returns>
        internal Task<WentNFCReport> GetWentNFCReportByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteWentNFCReport, WentNFCReport>(id);
        }

        /// <summary>
        /// Tries to store a ReportObject object in the database. If a ReportObject with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="reportObject">The ReportObject to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StoreWentNFCReport(WentNFCReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, "Storing Went NFC report with id " + reportObject.ObjectId, "StoreWentNFCReport");

            Debug.WriteLine("Storing WentNFCReport data: Id="+reportObject.ObjectId+"   Key="+reportObject.NFCId);

            return await storage.InsertOrUpdateObject<SQLiteWentNFCReport, WentNFCReport>(reportObject) != null;
        }

        /// <summary>
        /// Tries to delete ReportObject in the database.
        /// </summary>
        /// <param name="id">The id of the ReportObject to delete</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> RemoveWentNFCReportByObjectId(string id)
        {
            // The delete count is ignored, so true is returned even when nothing was removed.
            await storage.FindAndRemoveObjects<SQLiteWentNFCReport, WentNFCReport>(reportObject => reportObject.ObjectId == id);
            return true;
        }

        // Get Unsynronized ArrivedNFCReports //
        internal Task<ReportCollection<ArrivedNFCReport>> GetAllUnsynchronizedArrivedNFCReports()
        {
            // Returns the reports with Submitted false, which are the ones not yet sent to the
            // server. Only the stored flag is checked, so the flag must be updated after a
            // successful send or the report is returned again.
            return storage.FindAndExtractObjects
            <SQLiteArrivedNFCReport, ArrivedNFCReport, ReportCollection<ArrivedNFCReport>>
            (u => u.Submitted == false);
        }

        // Get Unsynronized WentNFCReports //
        internal Task<ReportCollection<WentNFCReport>> GetAllUnsynchronizedWentNFCReports()
        {
            // Uses the same Submitted-false rule as the arrived NFC reports.
            return storage.FindAndExtractObjects
            <SQLiteWentNFCReport, WentNFCReport, ReportCollection<WentNFCReport>>
            (u => u.Submitted == false);
        }

        // Get Unsynronized ArrivedBluetoothTagReports //
        internal Task<ReportCollection<ArrivedBluetoothTagReport>> GetAllUnsynchronizedArrivedBluetoothTagReports()
        {
            return FindAndExtractUnsubmittedReports
            <SQLiteArrivedBluetoothTagReport, ArrivedBluetoothTagReport, ReportCollection<ArrivedBluetoothTagReport>>();
        }

        // Get Unsynronized WentBluetoothTagReports //
        internal Task<ReportCollection<WentBluetoothTagReport>> GetAllUnsynchronizedWentBluetoothTagReports()
        {
            return FindAndExtractUnsubmittedReports
            <SQLiteWentBluetoothTagReport, WentBluetoothTagReport, ReportCollection<WentBluetoothTagReport>>();
        }

        // ARRIVED BLUETOOTH //

        /// <summary>
        /// Gets the ArrivedBluetoothTagReport with the given Id from the database.
        /// </summary>
        /// <param name="id">The id of the report to get.</param>
        /// <returns>The matching ArrivedBluetoothTagReport.</returns>
        internal Task<ArrivedBluetoothTagReport> GetArrivedBluetoothTagReportByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteArrivedBluetoothTagReport, ArrivedBluetoothTagReport>(id);
        }

        /// <summary>
        /// Tries to delete a ArrivedBluetoothTagReport in the database.
        /// </summary>
        /// <param name="id">The id of the ArrivedBluetoothTagReport to delete</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> RemoveArrivedBluetoothTagReportByObjectId(string id)
        {
            // The delete result is ignored, so true is returned even when no report matched.
            await storage.FindAndRemoveObjects<SQLiteArrivedBluetoothTagReport, ArrivedBluetoothTagReport>(report => report.ObjectId == id);
            return true;
        }


        // WENT BLUETOOTH //

        /// <summary>
        /// Gets the WentBluetoothTagReport with the given Id from the database.
        /// </summary>
        /// <param name="id">The id of the report to get.</param>
        /// <returns>The matching WentBluetoothTagReport.</returns>
        internal Task<WentBluetoothTagReport> GetWentBluetoothTagReportByObjectId(string id)
        {
            return storage.FindAndExtractObject<SQLiteWentBluetoothTagReport, WentBluetoothTagReport>(id);
        }

        /// <summary>
        /// Tries to store a ReportObject object in the database. If a ReportObject with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="reportObject">The ReportObject to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StoreWentBluetoothTagReport(WentBluetoothTagReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, "Storing Went Bluetooth Tag report with id " + reportObject.ObjectId, "StoreWentBluetoothTagReport");

            return await storage.InsertOrUpdateObject<SQLiteWentBluetoothTagReport, WentBluetoothTagReport>(reportObject) != null;
        }

    }
}
