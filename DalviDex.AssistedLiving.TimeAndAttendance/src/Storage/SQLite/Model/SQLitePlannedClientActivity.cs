/*
 * Maps a planned client activity to a row and back again. The row holds its workshift and client
 * links, name, description, optional start and end times, current state and completion flag.
 * MapFromModel writes times unchanged, while MapToModel labels present times as UTC without
 * conversion, so they must be UTC when saved. Both directions return false if the base mapping
 * fails or the argument is not a PlannedClientActivity.
 */
using System;
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a planned client activity.
    /// Times are stored in UTC; reading them back marks them as UTC again.
    /// </summary>
    internal class SQLitePlannedClientActivity : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("WorkshiftId")]
        public string WorkshiftId { get; set; } = string.Empty;

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        [Column("StartTime")]
        public DateTime? StartTime { get; set; }

        [Column("EndTime")]
        public DateTime? EndTime { get; set; }

        [Column("CurrentState")]
        public ActivityState CurrentState { get; set; }

        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Stored beside CurrentState with no link between them; the mapping copies each one
        /// separately, so keeping them consistent is up to the model.
        /// </summary>
        [Column("IsCompleted")]
        public bool IsCompleted { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PlannedClientActivity o)
            {
                WorkshiftId = o.WorkshiftId;
                Name = o.Name;
                Description = o.Description;
                StartTime = o.StartTime;
                EndTime = o.EndTime;
                CurrentState = o.CurrentState;
                ClientId = o.ClientId;
                IsCompleted = o.IsCompleted;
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
            if (modelObject is PlannedClientActivity o)
            {
                o.WorkshiftId = WorkshiftId;
                o.Name = Name;
                o.Description = Description;
                // A row holding 18:45 comes back as 18:45 with Kind Utc; null stays null because
                // SpecifyKind is called only when a value exists.
                o.StartTime = StartTime.HasValue ? DateTime.SpecifyKind(StartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EndTime = EndTime.HasValue ? DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.CurrentState = CurrentState;
                o.ClientId = ClientId;
                o.IsCompleted = IsCompleted;
                return true;
            }
            return false;
        }
    }
}
