/*
 * Mirrors a performed client activity into a row and back. The row holds its workshift, planned
 * and client links, actual, edited and planned times, states, reporting flag, receipt details and
 * staffing flags. MapFromModel copies every value unchanged, including times whatever their
 * DateTimeKind, while MapToModel relabels each non-null time as UTC without shifting it. A time
 * written from a local or unspecified value therefore comes back with the same clock reading but
 * marked UTC. Both methods stop with false when the base mapping fails or the argument is not a
 * PerformedClientActivity.
 */
using System;
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of a performed client activity.
    /// Times are stored in UTC; reading them back marks them as UTC again.
    /// </summary>
    internal class SQLitePerformedClientActivity : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("WorkshiftId")]
        public string WorkshiftId { get; set; } = string.Empty;

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        /// <summary>
        /// A null time stays null on the way back; only present values are relabelled.
        /// </summary>
        [Column("StartTime")]
        public DateTime? StartTime { get; set; }

        [Column("EndTime")]
        public DateTime? EndTime { get; set; }

        /// <summary>
        /// The enum value is copied as is in both directions, with no check of how it relates to
        /// PreviousState.
        /// </summary>
        [Column("CurrentState")]
        public ActivityState CurrentState { get; set; }

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("PlannedId")]
        public string PlannedId { get; set; } = string.Empty;

        /// <summary>
        /// Edited start and end are separate columns from StartTime and EndTime, so writing a row
        /// keeps both the recorded pair and the edited pair.
        /// </summary>
        [Column("EditedStartTime")]
        public DateTime? EditedStartTime { get; set; }

        [Column("EditedEndTime")]
        public DateTime? EditedEndTime { get; set; }

        [Column("EditTime")]
        public DateTime? EditTime { get; set; }

        [Column("PlannedStartTime")]
        public DateTime? PlannedStartTime { get; set; }

        [Column("PlannedEndTime")]
        public DateTime? PlannedEndTime { get; set; }

        [Column("PreviousState")]
        public ActivityState PreviousState { get; set; }

        [Column("IsPrePlanned")]
        public bool IsPrePlanned { get; set; }

        /// <summary>
        /// The mapping only copies this flag and sets it nowhere else, so it changes only when the
        /// model changes it before MapFromModel.
        /// </summary>
        [Column("StartReported")]
        public bool StartReported { get; set; }

        [Column("ValidationMessage")]
        public string ValidationMessage { get; set; } = string.Empty;

        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [Column("Status")]
        public ActivityStatus Status { get; set; }

        /// <summary>
        /// Start and end receipts each pair a RenritoObjectType with a device id string; the two
        /// halves are copied independently, so a consistent pair depends on the model.
        /// </summary>
        [Column("StartActivityReceiptType")]
        public RenritoObjectType StartActivityReceiptType { get; set; }

        [Column("StartActivityReceiptDeviceId")]
        public string StartActivityReceiptDeviceId { get; set; } = string.Empty;

        [Column("EndActivityReceiptType")]
        public RenritoObjectType EndActivityReceiptType { get; set; }

        [Column("EndActivityReceiptDeviceId")]
        public string EndActivityReceiptDeviceId { get; set; } = string.Empty;

        /// <summary>
        /// IsDoubleManned and IsOneManned are independent booleans; nothing here stops both from
        /// being true or both false.
        /// </summary>
        [Column("IsDoubleManned")]
        public bool IsDoubleManned { get; set; }

        [Column("IsOneManned")]
        public bool IsOneManned { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            // Times are copied with their Kind unchanged; for example, a local 09:15 is written as
            // 09:15 with no shift to UTC.
            if (modelObject is PerformedClientActivity o)
            {
                WorkshiftId = o.WorkshiftId;
                Name = o.Name;
                Description = o.Description;
                StartTime = o.StartTime;
                EndTime = o.EndTime;
                CurrentState = o.CurrentState;
                OrganizationId = o.OrganizationId;
                ResourceId = o.ResourceId;
                PlannedId = o.PlannedId;
                EditedStartTime = o.EditedStartTime;
                EditedEndTime = o.EditedEndTime;
                EditTime = o.EditTime;
                PlannedStartTime = o.PlannedStartTime;
                PlannedEndTime = o.PlannedEndTime;
                PreviousState = o.PreviousState;
                IsPrePlanned = o.IsPrePlanned;
                StartReported = o.StartReported;
                ValidationMessage = o.ValidationMessage;
                ClientId = o.ClientId;
                Status = o.Status;
                StartActivityReceiptType = o.StartActivityReceiptType;
                StartActivityReceiptDeviceId = o.StartActivityReceiptDeviceId;
                EndActivityReceiptType = o.EndActivityReceiptType;
                EndActivityReceiptDeviceId = o.EndActivityReceiptDeviceId;
                IsDoubleManned = o.IsDoubleManned;
                IsOneManned = o.IsOneManned;
                return true;
            }
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            // A base failure returns before this class writes any of its own fields to the model.
            if (!base.MapToModel(modelObject))
            {
                return false;
            }
            if (modelObject is PerformedClientActivity o)
            {
                o.WorkshiftId = WorkshiftId;
                o.Name = Name;
                o.Description = Description;
                // SpecifyKind only relabels, so a stored 07:30 returns as 07:30 UTC and is not
                // converted. The ternary keeps null as null, since SpecifyKind needs a value.
                o.StartTime = StartTime.HasValue ? DateTime.SpecifyKind(StartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EndTime = EndTime.HasValue ? DateTime.SpecifyKind(EndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.CurrentState = CurrentState;
                o.OrganizationId = OrganizationId;
                o.ResourceId = ResourceId;
                o.PlannedId = PlannedId;
                o.EditedStartTime = EditedStartTime.HasValue ? DateTime.SpecifyKind(EditedStartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EditedEndTime = EditedEndTime.HasValue ? DateTime.SpecifyKind(EditedEndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.EditTime = EditTime.HasValue ? DateTime.SpecifyKind(EditTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                // Planned times go through the same relabelling as the actual and edited ones, so
                // all seven nullable times come back marked UTC.
                o.PlannedStartTime = PlannedStartTime.HasValue ? DateTime.SpecifyKind(PlannedStartTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.PlannedEndTime = PlannedEndTime.HasValue ? DateTime.SpecifyKind(PlannedEndTime.Value, DateTimeKind.Utc) : (DateTime?)null;
                o.PreviousState = PreviousState;
                o.IsPrePlanned = IsPrePlanned;
                o.StartReported = StartReported;
                o.ValidationMessage = ValidationMessage;
                o.ClientId = ClientId;
                o.Status = Status;
                o.StartActivityReceiptType = StartActivityReceiptType;
                o.StartActivityReceiptDeviceId = StartActivityReceiptDeviceId;
                o.EndActivityReceiptType = EndActivityReceiptType;
                o.EndActivityReceiptDeviceId = EndActivityReceiptDeviceId;
                o.IsDoubleManned = IsDoubleManned;
                o.IsOneManned = IsOneManned;
                return true;
            }
            return false;
        }
    }
}
