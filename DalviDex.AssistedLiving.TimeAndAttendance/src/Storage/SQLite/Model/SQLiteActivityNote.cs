/*
 * Keeps an activity note as a row that links it by id to an activity and to a note type, along
 * with its text. MapFromModel fills the row and MapToModel fills a caller-supplied ActivityNote,
 * both only after the identifiable-object base mapping succeeds.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of an activity note.
    /// </summary>
    internal class SQLiteActivityNote : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// A plain string id; no relation to an activity table is declared here, so consistency
        /// with activity rows rests on the caller.
        /// </summary>
        [Column("ActivityId")]
        public string ActivityId { get; set; } = string.Empty;

        [Column("ActivityNoteTypeId")]
        public string ActivityNoteTypeId { get; set; } = string.Empty;

        [Column("Text")]
        public string Text { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ActivityNote o)
            {
                ActivityId = o.ActivityId;
                ActivityNoteTypeId = o.ActivityNoteTypeId;
                Text = o.Text;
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
            if (modelObject is ActivityNote o)
            {
                o.ActivityId = ActivityId;
                o.ActivityNoteTypeId = ActivityNoteTypeId;
                o.Text = Text;
                return true;
            }
            return false;
        }
    }
}
