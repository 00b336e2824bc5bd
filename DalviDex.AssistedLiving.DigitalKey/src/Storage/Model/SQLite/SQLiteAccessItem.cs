/*
 * Stores an AccessItem as a row tied to a lock key. MapFromModel and MapToModel copy the three
 * columns only after the SQLiteBaseObject base mapping has succeeded, and return false for any
 * other model type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// One access of a lock key, written to the lock when logging in.
    /// </summary>
    internal class SQLiteAccessItem : SharedCore.Storage.BaseSQLite.Model.SQLiteBaseObject
    {
        /// <summary>
        /// Index of this item. The code puts no bounds and no uniqueness rule on it.
        /// </summary>
        [Column("AccessItemIndex")]
        public int AccessItemIndex { get; set; }

        /// <summary>
        /// Indexed, so the items of one lock key can be found without scanning the table.
        /// </summary>
        [Column("LockKeyId")]
        [Indexed]
        public string LockKeyId { get; set; } = string.Empty;

        [Column("Content")]
        public string Content { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is AccessItem o)
            {
                AccessItemIndex = o.AccessItemIndex;
                LockKeyId = o.LockKeyId;
                Content = o.Content;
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

            if (modelObject is AccessItem o)
            {
                o.AccessItemIndex = AccessItemIndex;
                o.LockKeyId = LockKeyId;
                o.Content = Content;
                return true;
            }

            return false;
        }
    }
}
