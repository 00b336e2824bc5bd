/*
 * Maps an OfflinePassthru to a row with LockId and Content. The storage class reads it back only
 * through the id overload, by ObjectId, and changes the table only by bulk insert or by clearing
 * it.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Offline passthru code of a lock; its ObjectId is the lock id.
    /// </summary>
    internal class SQLiteOfflinePassthru : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Unlike LockId in the key and blacklist rows, this column has no Indexed attribute, and
        /// no query in the storage class filters on it.
        /// </summary>
        [Column("LockId")]
        public string LockId { get; set; } = string.Empty;

        /// <summary>
        /// Both ClearDatabase and ClearCacheData empty the table that holds this column.
        /// </summary>
        [Column("Content")]
        public string Content { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is OfflinePassthru o)
            {
                LockId = o.LockId;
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

            if (modelObject is OfflinePassthru o)
            {
                o.LockId = LockId;
                o.Content = Content;
                return true;
            }

            return false;
        }
    }
}
