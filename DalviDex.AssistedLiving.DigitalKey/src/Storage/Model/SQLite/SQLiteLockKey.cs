/*
 * Maps a LockKey to a row with its lock id and two access timestamps. GetLockKeysForLockId
 * searches on LockId. The key's access items are separate SQLiteAccessItem rows matched by
 * LockKeyId, and RemoveLockKeyByObjectId leaves them in place.
 */
using SQLite;
using System;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Key of a lock; its access items are kept in SQLiteAccessItem under the key's ObjectId.
    /// </summary>
    internal class SQLiteLockKey : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Indexed because GetLockKeysForLockId filters on this column to return every key of one
        /// lock.
        /// </summary>
        [Column("LockId")]
        [Indexed]
        public string LockId { get; set; } = string.Empty;

        /// <summary>
        /// Both DateTime values are copied with no time zone or Kind conversion in this class, so
        /// the row holds exactly what the model held.
        /// </summary>
        [Column("AccessesCreatedAt")]
        public DateTime AccessesCreatedAt { get; set; }

        [Column("AccessesExpiresAt")]
        public DateTime AccessesExpiresAt { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockKey o)
            {
                LockId = o.LockId;
                AccessesCreatedAt = o.AccessesCreatedAt;
                AccessesExpiresAt = o.AccessesExpiresAt;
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

            if (modelObject is LockKey o)
            {
                o.LockId = LockId;
                o.AccessesCreatedAt = AccessesCreatedAt;
                o.AccessesExpiresAt = AccessesExpiresAt;
                return true;
            }

            return false;
        }
    }
}
