/*
 * Stores an activity note type as a row with a single Name column beside the base
 * identifiable-object columns. Name is copied in both directions once the base mapping succeeds
 * and the object is an ActivityNoteType.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model
{
    /// <summary>
    /// Row of an activity note type.
    /// </summary>
    internal class SQLiteActivityNoteType : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is ActivityNoteType o)
            {
                Name = o.Name;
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
            // A mismatched type returns false without touching Name, so the caller has to check
            // the returned flag.
            if (modelObject is ActivityNoteType o)
            {
                o.Name = Name;
                return true;
            }
            return false;
        }
    }
}
