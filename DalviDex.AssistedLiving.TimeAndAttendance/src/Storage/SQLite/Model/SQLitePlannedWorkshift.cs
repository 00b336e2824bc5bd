/*
 * Converts a planned workshift between its domain model and a SQLite row, copying the resource and
 * organization links and the start and end times. MapFromModel writes the times unchanged, while
 * MapToModel marks any non-null value as UTC and leaves null as null.
 */
using System;
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a planned workshift.
    /// Times are stored in UTC; reading them back marks them as UTC again.
    /// </summary>
    internal class SQLitePlannedWorkshift : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("StartTime")]
        public DateTime? StartTime { get; set; }

        [Column("EndTime")]
        public DateTime? EndTime { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedWorkshift o)
            {
                ResourceId = o.ResourceId;
                OrganizationId = o.OrganizationId;
                // No time-zone conversion happens here, so the model's StartTime and EndTime are
                // stored with exactly the clock value they carry.
                StartTime = o.StartTime;
                EndTime = o.EndTime;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedWorkshift o)
            {
                o.ResourceId = ResourceId;
                o.OrganizationId = OrganizationId;
                // The conditional keeps a missing time as null instead of calling Value on an
                // empty nullable, which would throw.
                o.StartTime = StartTime.HasValue ? DateTime.SpecifyKind(StartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EndTime = EndTime.HasValue ? DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                return true;
            }
            return false;
        }
    }
}
