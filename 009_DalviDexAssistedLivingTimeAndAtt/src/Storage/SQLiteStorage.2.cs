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
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Model_Converter;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Calendar;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Model_Converter;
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

        /// <summary>
        /// Tries to store a collection of plannedActivityComment objects in the database. If an ActivityComment with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="plannedActivityComments">The ActivityComment objects to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StorePlannedClientActivityComments(PlannedClientActivityCommentCollection plannedActivityComments)
        {
            Logger.Debug(DEBUG_TAG, "Storing plannedActivity comments: " + plannedActivityComments.Count, "StorePlannedClientActivityComments");

            // A null plannedActivityComments throws a NullReferenceException already at the Count
            // in the log line above, before any conversion runs.
            List<SQLitePlannedClientActivityComment> storableComments 
                = new List<SQLitePlannedClientActivityComment>(plannedActivityComments.ConvertAll(new PlannedClientActivityCommentToSQLConverter()));

            // The null-coalescing throw never fires here, because the list is created with new on
            // the line above; an empty input collection still reaches BatchStore as an empty list.
            bool success = await storage.BatchStore(storableComments
                ?? throw new Exception("Cannot store plannedActivity comment objects, the collection is null or empty."),
                    typeof(SQLitePlannedClientActivityComment), AbstractSQLiteStorage.SaveOption.InsertOrReplace);

            return success;
        }

        // Store Service //

        /// <summary>
        /// Tries to store a planned service object in the database. If a service with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="plannedService">The planned service object to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StorePlannedService(PlannedService plannedService)
        {
            Logger.Debug(DEBUG_TAG, "Storing plannedService with id " + plannedService.Id, "StorePlannedService");
            SQLitePlannedService storableService = new PlannedServiceToSQLConverter().ConvertToSQLModel(plannedService);

            // The throw only fires if the converter returns null; a null plannedService fails
            // earlier, when the log line reads its Id.
            bool success = await storage.StoreObject(storableService
                ?? throw new Exception("Cannot store plannedService object, the object is null."),
                typeof(SQLitePlannedService), AbstractSQLiteStorage.SaveOption.InsertOrReplace);

            return success;
        }

        /// <summary>
        /// Gets all planned services of a planned client activity.
        /// </summary>
        /// <param name="plannedClientActivityId">The id of the planned client activity.</param>
        /// <returns>A collection of planned services</returns>
        internal async Task<PlannedServiceCollection> GetPlannedServicesByPlannedClientActivityId(string plannedClientActivityId)
        {
            var servicesOnDevice = await storage.FindAndExtractObjects
                <SQLitePlannedService, PlannedService, PlannedServiceCollection>
                (service => service.PlannedClientActivityId == plannedClientActivityId);


            return servicesOnDevice;
        }

        /// <summary>
        /// Tries to delete the planned services of a planned client activity in the database.
        /// </summary>
        /// <returns>The number of deleted planned services, or -1 if no id was given.</returns>
        internal async Task<int> RemovePlannedServicesByPlannedClientActivityId(string plannedClientActivityId)
        {
            // -1 means no id was given and nothing was attempted; 0 means the id was valid but no
            // rows matched. Callers that add counts must treat -1 apart.
            int response = -1;
            // A null, empty or whitespace-only id skips the delete, so it can never remove
            // services whose PlannedClientActivityId is empty.
            if (!string.IsNullOrWhiteSpace(plannedClientActivityId))
            {
                response = await storage.RemoveObjects<SQLitePlannedService>
                (service => service.PlannedClientActivityId == plannedClientActivityId);
            }

            return response;
        }

        /// <summary>
        /// Stores the activity note types in one batch. Unlike the comment batch, no save option is
        /// passed, so the store's default decides what happens to rows whose id already exists.
        /// </summary>
        internal async Task<bool> StoreActivityNoteTypes(List<ActivityNoteType> activityNoteTypes)
        {
            // The trailing number is passed on to the logger as its own argument.
            Logger.Debug(DEBUG_TAG, "Store activityNoteTypes count: " + activityNoteTypes.Count, "StoreActivityNoteTypes", 364);
            List<SQLiteActivityNoteType> convertedActivityNoteTypes =
                new List<SQLiteActivityNoteType>(activityNoteTypes.ConvertAll(new ActivityNoteTypeToSQLConverter()));
            bool success = await this.storage.BatchStore(convertedActivityNoteTypes);

            return success;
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
        /// Stores a single activity note with no explicit save option, so the store's default
        /// decides how an existing id is handled.
        /// </summary>
        internal async Task<bool> StoreActivityNote(ActivityNote activityNote)
        {
            Logger.Debug(DEBUG_TAG, "Storing activitynote with id " + activityNote.Id, "StoreActivityNote");
            SQLiteActivityNote convertedActivityNote = new ActivityNoteToSQLConverter().ConvertToSQLModel(activityNote);
            bool success = await storage.StoreObject(convertedActivityNote, typeof(SQLiteActivityNote));
            return success;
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
        /// Deletes the note with the given id. The number of deleted rows is discarded and true is
        /// returned even when no row matched.
        /// </summary>
        internal async Task<bool> RemoveActivityNoteById(string noteId)
        {
            await storage.RemoveObjects
            <SQLiteActivityNote>(sqlNote => sqlNote.Id == noteId);
            return true;
        }

        /// <summary>
        /// Returns the number of notes deleted for the activity. There is no whitespace guard here,
        /// so an empty id deletes notes whose ActivityId is empty.
        /// </summary>
        internal async Task<int> RemoveActivityNotesByActivityId(string activityId)
        {
            int deletedNotes = await storage.RemoveObjects
            <SQLiteActivityNote>(sqlNote => sqlNote.ActivityId == activityId);
            return deletedNotes;
        }

        /// <summary>
        /// Stores one performed client activity with the store's default save option.
        /// </summary>
        internal async Task<bool> StorePerformedClientActivity(PerformedClientActivity activity)
        {
            Logger.Debug(DEBUG_TAG, "Storing performed activity with id " + activity.Id, "StorePerformedClientActivity");
            SQLitePerformedClientActivity convertedActivity = new PerformedClientActivityToSQLConverter().ConvertToSQLModel(activity);
            bool success = await storage.StoreObject(convertedActivity, typeof(SQLitePerformedClientActivity));
            return success;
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
        /// Returns true only if at least one row was deleted, so a missing id gives false.
        /// </summary>
        internal async Task<bool> RemovePerformedClientActivityById(string id)
        {
            bool success = false;
            // The lambda parameter is named workshift, but it filters the performed client
            // activity table by Id.
            success = await storage.RemoveObjects<SQLitePerformedClientActivity>(workshift => workshift.Id == id) > 0;
            return success;
        }

        /// <summary>
        /// Stores one performed resource activity with the store's default save option.
        /// </summary>
        internal async Task<bool> StorePerformedResourceActivity(PerformedResourceActivity activity)
        {
            Logger.Debug(DEBUG_TAG, "Storing performed resource activity with id " + activity.Id, "StorePerformedResourceActivity");
            SQLitePerformedResourceActivity convertedActivity = new PerformedResourceActivityToSQLConverter().ConvertToSQLModel(activity);
            bool success = await storage.StoreObject(convertedActivity, typeof(SQLitePerformedResourceActivity));
            return success;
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
        /// Returns true only when at least one row matched the id and was deleted.
        /// </summary>
        internal async Task<bool> RemovePerformedResourceActivityById(string id)
        {
            bool success = false;
            success = await storage.RemoveObjects<SQLitePerformedResourceActivity>(workshift => workshift.Id == id) > 0;
            return success;
        }

        /// <summary>
        /// Stores one performed workshift with the store's default save option.
        /// </summary>
        internal async Task<bool> StoreWorkshift(PerformedWorkshift workshift)
        {
            Logger.Debug(DEBUG_TAG, "Storing workshift with id " + workshift.Id, "StoreWorkshift");
            SQLitePerformedWorkshift convertedWorkshift = new PerformedWorkshiftToSQLConverter().ConvertToSQLModel(workshift);
            bool success = await storage.StoreObject(convertedWorkshift, typeof(SQLitePerformedWorkshift));
            return success;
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
        /// Returns true only when a workshift with that id existed and was deleted.
        /// </summary>
        internal async Task<bool> RemoveWorkshiftById(string workshiftId)
        {
            bool success = false;
            success = (await storage.RemoveObjects<SQLitePerformedWorkshift>(workshift => workshift.Id == workshiftId)) > 0;
            return success;
        }

        /// <summary>
        /// Stores one provided service with the store's default save option.
        /// </summary>
        internal async Task<bool> StoreProvidedService(ProvidedService providedService)
        {
            Logger.Debug(DEBUG_TAG, "Storing provided service with id " + providedService.Id, "StoreProvidedService");
            SQLiteProvidedService convertedProvidedService = new ProvidedServiceToSQLConverter().ConvertToSQLModel(providedService);
            bool success = await storage.StoreObject(convertedProvidedService, typeof(SQLiteProvidedService));
            return success;
        }

        /// <summary>
        /// Returns true only when at least one provided service with the id was deleted.
        /// </summary>
        internal async Task<bool> RemoveProvidedService(string providedServiceId)
        {
            bool success = false;
            success = (await storage.RemoveObjects<SQLiteProvidedService>(providedService => providedService.Id == providedServiceId)) > 0;
            return success;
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
        /// Follows the same rule as RemovePlannedServicesByPlannedClientActivityId: -1 for a blank
        /// id, otherwise the count of deleted rows, which may be 0.
        /// </summary>
        internal async Task<int> RemoveProvidedServicesByClientActivityId(string clientActivityId)
        {
            int response = -1;
            if (!string.IsNullOrWhiteSpace(clientActivityId))
            {
                response = await storage.RemoveObjects<SQLiteProvidedService>
                (service => service.ClientActivityId == clientActivityId);
            }

            return response;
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
        /// Tries to store a ArrivedNFCReport in the database. If a ArrivedNFCReport with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="reportObject">The ArrivedNFCReport to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StoreArrivedNFCReport(ArrivedNFCReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, "Storing Arrived NFC report with id " + reportObject.Id, "StoreArrivedNFCReport");
            // This reads KeyValue.TagSerial, so a report with a null KeyValue throws here before
            // anything is stored.
            Debug.WriteLine("Storing ArrivedNFCReport data: Id="+reportObject.Id+"   Key="+reportObject.KeyValue.TagSerial);

            SQLiteArrivedNFCReport storableAccessLock = new ArrivedNFCReportToSQLConverter().ConvertToSQLModel(reportObject);

            // No save option is passed here, so whether an existing id is updated, as the summary
            // says, depends on the store's default.
            bool success = await storage.StoreObject(storableAccessLock, typeof(SQLiteArrivedNFCReport));
            return success;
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
            await storage.RemoveObjects<SQLiteArrivedNFCReport>(accessLock => accessLock.Id == id);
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
            Logger.Debug(DEBUG_TAG, "Storing Went NFC report with id " + reportObject.Id, "StoreWentNFCReport");

            // As with arrived reports, a null KeyValue throws here before the report is converted
            // or stored.
            Debug.WriteLine("Storing WentNFCReport data: Id="+reportObject.Id+"   Key="+reportObject.KeyValue.TagSerial);

            SQLiteWentNFCReport storableReportObject = new WentNFCReportToSQLConverter().ConvertToSQLModel(reportObject);

            bool success = await storage.StoreObject(storableReportObject, typeof(SQLiteWentNFCReport));
            return success;
        }

        /// <summary>
        /// Tries to delete ReportObject in the database.
        /// </summary>
        /// <param name="id">The id of the ReportObject to delete</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> RemoveWentNFCReportByObjectId(string id)
        {
            // The delete count is ignored, so true is returned even when nothing was removed.
            await storage.RemoveObjects<SQLiteWentNFCReport>(reportObject => reportObject.Id == id);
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
        /// Tries to store a ArrivedBluetoothTagReport in the database. If a ArrivedBluetoothTagReport with the same id already
        /// exists, it will be updated.
        /// </summary>
        /// <param name="reportObject">The ArrivedBluetoothTagReport to store.</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> StoreArrivedBluetoothTagReport(ArrivedBluetoothTagReport reportObject)
        {
            Logger.Debug(DEBUG_TAG, "Storing Arrived Bluetooth Tag report with id " + reportObject.Id, "StoreArrivedBluetoothTagReport");

            SQLiteArrivedBluetoothTagReport storableAccessLock = new ArrivedBluetoothTagReportToSQLConverter().ConvertToSQLModel(reportObject);

            // No save option is passed, so the store's default decides how an existing id is
            // handled.
            bool success = await storage.StoreObject(storableAccessLock, typeof(SQLiteArrivedBluetoothTagReport));
            return success;
        }

        /// <summary>
        /// Tries to delete a ArrivedBluetoothTagReport in the database.
        /// </summary>
        /// <param name="id">The id of the ArrivedBluetoothTagReport to delete</param>
        /// <returns>A boolean indicating if the process was successful or not.</returns>
        internal async Task<bool> RemoveArrivedBluetoothTagReportByObjectId(string id)
        {
            // The delete result is ignored, so true is returned even when no report matched.
            await storage.RemoveObjects<SQLiteArrivedBluetoothTagReport>(accessLock => accessLock.Id == id);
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
            Logger.Debug(DEBUG_TAG, "Storing Went Bluetooth Tag report with id " + reportObject.Id, "StoreWentBluetoothTagReport");

            SQLiteWentBluetoothTagReport storableReportObject = new WentBluetoothTagReportToSQLConverter().ConvertToSQLModel(reportObject);

            // No save option is passed, so the store's default decides how an existing id is
            // handled.
            bool success = await storage.StoreObject(storableReportObject, typeof(SQLiteWentBluetoothTagReport));
            return success;
        }

    }
}
