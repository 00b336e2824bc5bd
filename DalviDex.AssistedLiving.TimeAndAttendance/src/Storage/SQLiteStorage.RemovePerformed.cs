/*
 * Deletes stored time-and-attendance records (performed specified times, arrival reports,
 * ordered-service mappings, comments, notes and performed activities) by passing each request to
 * the shared storage object's find-and-remove helpers. Each call names the SQLite row type and the
 * model type as generic arguments, and picks rows either by id or by a predicate over row fields.
 * Bulk removals return the Count of the collection the helper gives back. Single removals return
 * whether the helper returned a non-null object. Most methods log the request with DEBUG_TAG
 * first.
 */
using SharedCore.Logging;
using System;
using System.Linq.Expressions;
using System.Threading.Tasks;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Storage;
using DalviDex.AssistedLiving.Storage.SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Reports;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage
{
    #region SQLiteStorage (base class)
    /// <summary>
    /// Class SQLiteStorage.
    /// </summary>
    internal partial class SQLiteStorage : DigitalKey.Storage.SQLiteStorage
    {

        public async Task<int> RemovePerformedSpecifiedTimesByPerformedClientActivityId(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing SpecifiedTimes for ClientActivityId {id}");
            // The predicate matches on PerformedClientActivityId, so every specified time tied to
            // that activity goes in one call; if the helper returns three rows, the method returns
            // 3.
            var specifiedTimes = await storage.FindAndRemoveObjects<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime>(specifiedTime => specifiedTime.PerformedClientActivityId == id);
            return specifiedTimes.Count;
        }

        public async Task<bool> RemovePerformedSpecifiedTimeById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing SpecifiedTime with id {id}");
            // Lookup is by id alone, and the result is true only when the helper returns a
            // non-null object.
            var specifiedTime = await storage.FindAndRemoveObject<SQLitePerformedSpecifiedTime, PerformedSpecifiedTime>(id);
            return specifiedTime != null;
        }

        public async Task<bool> RemoveArrivedNFCReportById(string id)
        {
            // Unlike the other removals here, the two report removals write no debug log.
            var report = await storage.FindAndRemoveObject<SQLiteArrivedNFCReport, ArrivedNFCReport>(id);
            return report != null;
        }

        public async Task<bool> RemoveArrivedBluetoothTagReportById(string id)
        {
            var report = await storage.FindAndRemoveObject<SQLiteArrivedBluetoothTagReport, ArrivedBluetoothTagReport>(id);
            return report != null;
        }

        public async Task<bool> RemoveClientOrderedServiceMapping(ClientOrderedServiceMapping mapping)
        {
            Logger.Debug(DEBUG_TAG, $"Removing mapping {mapping}");
            // The mapping is matched on the ClientId and ServiceId pair rather than an id, so only
            // those two fields of the argument are used for the lookup.
            var entry = await storage.FindAndRemoveObject<SQLiteClientOrderedServiceMapping, ClientOrderedServiceMapping>(u => u.ClientId == mapping.ClientId && u.ServiceId == mapping.ServiceId);
            return entry != null;
        }

        public async Task<int> RemoveAllPlannedClientActivityCommentsByPlannedClientActivityId(string plannedClientActivityId)
        {
            Logger.Debug(DEBUG_TAG, $"Removing PlannedActivityComments with PlannedClientActivityId {plannedClientActivityId}");
            // Comments are selected by their PlannedClientActivityId, and the return is how many
            // the helper handed back.
            var plannedClientActivityComments = await storage.FindAndRemoveObjects<SQLitePlannedClientActivityComment, PlannedClientActivityComment>(comment => comment.PlannedClientActivityId == plannedClientActivityId);
            return plannedClientActivityComments.Count;
        }

        public async Task<int> RemoveActivityNotesByActivityId(string activityId)
        {
            Logger.Debug(DEBUG_TAG, $"Removing ActivityNotes with ActivityId {activityId}");
            // Notes are selected by ActivityId, so every note for that activity is targeted
            // together.
            var activityNotes = await storage.FindAndRemoveObjects<SQLiteActivityNote, ActivityNote>(activityNote => activityNote.ActivityId == activityId);
            return activityNotes.Count;
        }

        public async Task<bool> RemoveActivityNoteById(string noteId)
        {
            Logger.Debug(DEBUG_TAG, $"Removing ActivityNote with id {noteId}");
            // This singular variant targets one note by its own id, unlike the bulk removal by
            // ActivityId above.
            var activityNote = await storage.FindAndRemoveObject<SQLiteActivityNote, ActivityNote>(noteId);
            return activityNote != null;
        }

        public async Task<bool> RemovePerformedResourceActivityById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing PerformedResourceActivity by id {id}");
            var entry = await storage.FindAndRemoveObject<SQLitePerformedResourceActivity, PerformedResourceActivity>(id);
            return entry != null;
        }

        public async Task<bool> RemovePerformedClientActivityById(string id)
        {
            Logger.Debug(DEBUG_TAG, $"Removing PerformedClientActivity by id {id}");
            // This method does not call RemovePerformedSpecifiedTimesByPerformedClientActivityId,
            // so removing an activity and its specified times takes two separate calls.
            var result = await storage.FindAndRemoveObject<SQLitePerformedClientActivity, PerformedClientActivity>(id);
            return result != null;
        }
    }
    #endregion
}
