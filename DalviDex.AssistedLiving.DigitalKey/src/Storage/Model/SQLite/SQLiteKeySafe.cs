/*
 * Stores a KeySafe row. The SQLiteRenritoObjectHolder base maps its own columns, and this class
 * adds only a description. The description is copied after the base mapping succeeds; for any
 * other model type, the method returns false.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Key safe holding locks.
    /// </summary>
    internal class SQLiteKeySafe : DalviDex.AssistedLiving.Storage.SQLite.Model.SQLiteRenritoObjectHolder
    {
        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is KeySafe o)
            {
                Description = o.Description;
                return true;
            }

            // Reached when the object is not a KeySafe, after the base has already mapped its
            // part.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is KeySafe o)
            {
                o.Description = Description;
                return true;
            }

            return false;
        }
    }
}
