/*
 * Keeps a performed workshift as a row with its state, organization, plan and resource links, a
 * start time and an optional end time, two reporting flags and a validation message. MapFromModel
 * stores times as given, and MapToModel relabels them on the way back without conversion. Both
 * directions do this only after the base mapping succeeds, and only for a PerformedWorkshift.
 */
using System;
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a performed workshift.
    /// Times are stored in UTC; reading them back marks them as UTC again.
    /// </summary>
    internal class SQLitePerformedWorkshift : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("State")]
        public WorkshiftState State { get; set; }

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("PlannedId")]
        public string PlannedId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        /// <summary>
        /// Unlike EndTime this is not nullable, so every stored shift has a start; an unset model
        /// value is written as DateTime.MinValue.
        /// </summary>
        [Column("StartTime")]
        public DateTime StartTime { get; set; }

        [Column("EndTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// StartReported and EndReported are kept apart, so one can be set without the other.
        /// </summary>
        [Column("StartReported")]
        public bool StartReported { get; set; }

        [Column("EndReported")]
        public bool EndReported { get; set; }

        [Column("ValidationMessage")]
        public string ValidationMessage { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is PerformedWorkshift o)
            {
                State = o.State;
                OrganizationId = o.OrganizationId;
                PlannedId = o.PlannedId;
                ResourceId = o.ResourceId;
                StartTime = o.StartTime;
                EndTime = o.EndTime;
                StartReported = o.StartReported;
                EndReported = o.EndReported;
                ValidationMessage = o.ValidationMessage;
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
            if (modelObject is PerformedWorkshift o)
            {
                o.State = State;
                o.OrganizationId = OrganizationId;
                o.PlannedId = PlannedId;
                o.ResourceId = ResourceId;
                // No HasValue check is needed because StartTime always has a value; SpecifyKind
                // relabels it, so a stored 06:00 returns as 06:00 UTC.
                o.StartTime = DateTime.SpecifyKind(StartTime, DateTimeKind.Utc);
                // A null end stays null on the way back.
                o.EndTime = EndTime.HasValue ? DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.StartReported = StartReported;
                o.EndReported = EndReported;
                o.ValidationMessage = ValidationMessage;
                return true;
            }
            return false;
        }
    }
}
