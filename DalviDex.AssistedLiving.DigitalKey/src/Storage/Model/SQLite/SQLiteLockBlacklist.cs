/*
 * Maps a LockBlacklist to a row with LockId, Content and Version, copied unchanged in both
 * directions. The storage class reads all blacklists of a lock by LockId and upserts single ones
 * by object id.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Blacklist to install in a lock.
    /// </summary>
    internal class SQLiteLockBlacklist : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Indexed for GetLockBlacklistsForLockId, which can return several rows for one lock.
        /// Nothing in this class limits a lock to one blacklist.
        /// </summary>
        [Column("LockId")]
        [Indexed]
        public string LockId { get; set; } = string.Empty;

        [Column("Content")]
        public string Content { get; set; } = string.Empty;

        /// <summary>
        /// Copied as given. No mapping here compares it with the Version of a row already stored.
        /// </summary>
        [Column("Version")]
        public int Version { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockBlacklist o)
            {
                LockId = o.LockId;
                Content = o.Content;
                Version = o.Version;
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

            if (modelObject is LockBlacklist o)
            {
                o.LockId = LockId;
                o.Content = Content;
                o.Version = Version;
                return true;
            }

            return false;
        }
    }
}
