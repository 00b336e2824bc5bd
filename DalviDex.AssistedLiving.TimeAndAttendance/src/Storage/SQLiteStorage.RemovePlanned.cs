/*
 * Removes planned and performed time-and-attendance records from SQLite storage, and saves
 * activity notes and note types. Every method hands its work to the shared storage helper, passing
 * the SQLite row type together with its model type. Single-record removals pass an id to
 * FindAndRemoveObject and report success by whether the helper returned an object. Bulk removals
 * pass a predicate to FindAndRemoveObjects and report how many objects came back. The two store
 * methods await the helper and then return true, so a failed write shows up only as an exception.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using SharedCore;
using SharedCore.Logging;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.Exceptions;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Reports;
using SQLiteActivityNote = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLiteActivityNote;
using SQLiteActivityNoteType = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLiteActivityNoteType;
using SQLiteNFCTag = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLiteNFCTag;
using SQLitePerformedWorkshift = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLitePerformedWorkshift;
using SQLitePlannedClientActivity = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLitePlannedClientActivity;
using SQLitePlannedResourceActivity = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLitePlannedResourceActivity;
using SQLitePlannedService = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLitePlannedService;
using SQLitePlannedWorkshift = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLitePlannedWorkshift;
using SQLiteProvidedService = DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.SQLiteProvidedService;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage;

internal partial class SQLiteStorage : DigitalKey.Storage.SQLiteStorage
{
    /// <summary>
    /// Returns true when the helper hands back a removed activity for the id and false when it
    /// returns null. A caller can therefore read false as nothing being stored under that id.
    /// </summary>
    public async Task<bool> RemovePlannedResourceActivityById(string id)
    {
        Logger.Debug(DEBUG_TAG, $"Removing PlannedResourceActivity by id {id}",
            "RemovePlannedResourceActivityById");

        var plannedResourceActivity =
            await storage.FindAndRemoveObject<SQLitePlannedResourceActivity, PlannedResourceActivity>(id);
        return plannedResourceActivity != null;
    }

    /// <summary>
    /// Matches every planned service whose PlannedClientActivityId equals the argument. For
    /// example, three matching services make the method return 3, the Count of the collection the
    /// helper returns.
    /// </summary>
    public async Task<int> RemovePlannedServicesByPlannedClientActivityId(string plannedClientActivityId)
    {
        Logger.Debug(DEBUG_TAG, $"Removing PlannedServices with ClientActivityId {plannedClientActivityId}",
            "RemovePlannedServicesByPlannedClientActivityId");

        var plannedServices =
            await storage.FindAndRemoveObjects<SQLitePlannedService, PlannedService>(plannedService =>
                plannedService.PlannedClientActivityId == plannedClientActivityId);
        return plannedServices.Count;
    }

    /// <summary>
    /// Filters provided services on their ClientActivityId. The planned-service removal above
    /// filters on PlannedClientActivityId instead.
    /// </summary>
    public async Task<int> RemoveProvidedServicesByClientActivityId(string clientActivityId)
    {
        Logger.Debug(DEBUG_TAG, $"Removing ProvidedServices with ClientActivityId {clientActivityId}",
            "RemoveProvidedServicesByClientActivityId");

        var providedServices =
            await storage.FindAndRemoveObjects<SQLiteProvidedService, ProvidedService>(providedService =>
                providedService.ClientActivityId == clientActivityId);

        return providedServices.Count;
    }

    /// <summary>
    /// Follows the same found-or-null contract as the planned resource activity removal, applied to
    /// planned client activities.
    /// </summary>
    public async Task<bool> RemovePlannedClientActivityById(string id)
    {
        Logger.Debug(DEBUG_TAG, $"Removing PlannedClientActivity by id {id}",
            "RemovePlannedClientActivityById");

        var plannedClientActivity =
            await storage.FindAndRemoveObject<SQLitePlannedClientActivity, PlannedClientActivity>(id);
        return plannedClientActivity != null;
    }

    /// <summary>
    /// Takes a single workshift id and returns a bool for one row, checked the same way as the
    /// other single-id removals.
    /// </summary>
    public async Task<bool> RemovePlannedWorkshiftById(string plannedWorkshiftId)
    {
        Logger.Debug(DEBUG_TAG, $"Removing planned workshifts by id {plannedWorkshiftId}",
            "RemovePlannedWorkshiftById");

        var plannedWorkshift =
            await storage.FindAndRemoveObject<SQLitePlannedWorkshift, PlannedWorkshift>(plannedWorkshiftId);
        return plannedWorkshift != null;
    }

    /// <summary>
    /// Targets performed workshifts through SQLitePerformedWorkshift, not the planned workshifts
    /// removed just above.
    /// </summary>
    public async Task<bool> RemoveWorkshiftById(string workshiftId)
    {
        Logger.Debug(DEBUG_TAG, $"Removing workshift with id {workshiftId}",
            "RemoveWorkshiftById");

        var workshift = await storage.FindAndRemoveObject<SQLitePerformedWorkshift, PerformedWorkshift>(workshiftId);
        return workshift != null;
    }

    /// <summary>
    /// Removes one provided service by id, while RemoveProvidedServicesByClientActivityId removes
    /// every provided service of a client activity.
    /// </summary>
    public async Task<bool> RemoveProvidedService(string providedServiceId)
    {
        Logger.Debug(DEBUG_TAG, $"Removing provided service with id {providedServiceId}",
            "RemoveProvidedService");

        var providedService =
            await storage.FindAndRemoveObject<SQLiteProvidedService, ProvidedService>(providedServiceId);
        return providedService != null;
    }

    /// <summary>
    /// Unlike the removals above, this one writes no debug log entry before calling the helper.
    /// </summary>
    public async Task<bool> RemoveNFCTagReportById(string id)
    {
        var nfcTagReport =
            await storage.FindAndRemoveObject<SQLiteWentNFCReport, WentNFCReport>(id);
        return nfcTagReport != null;
    }

    /// <summary>
    /// Mirrors the NFC report removal, also without logging, but for Bluetooth tag reports.
    /// </summary>
    public async Task<bool> RemoveBluetoothTagReportById(string id)
    {
        var bluetoothTagReport =
            await storage.FindAndRemoveObject<SQLiteWentBluetoothTagReport, WentBluetoothTagReport>(id);
        return bluetoothTagReport != null;
    }

    public async Task<bool> StoreActivityNote(ActivityNote activityNote)
    {
        Logger.Debug(DEBUG_TAG, $"Storing activity note {activityNote}",
            "StoreActivityNote");

        // Uses insert-or-update, so storing a note that already exists goes through the same call
        // as storing a new one.
        await storage.InsertOrUpdateObject<SQLiteActivityNote, ActivityNote>(activityNote);
        // True is returned on every path that reaches this line, once the awaited write completes.
        // A failing write throws instead of returning false.
        return true;
    }

    public async Task<bool> StoreActivityNoteTypes(List<ActivityNoteType> activityNoteTypes)
    {
        Logger.Debug(DEBUG_TAG, $"Storing activity notetypes (Count: {activityNoteTypes.Count})",
            "StoreActivityNoteTypes");

        // Writes the whole list in one bulk insert call rather than one call per item. This uses
        // insert, not the insert-or-update used for single notes.
        await storage.BulkInsertObjects<SQLiteActivityNoteType, ActivityNoteType>(activityNoteTypes);
        return true;
    }
}
