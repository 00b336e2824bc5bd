/*
 * Maps a ParameterFile to a row with Name and Version. The storage class upserts and reads it by
 * object id, and RemoveParameterFileById deletes only this row, not the file's parameters.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Parameter file of a lock protocol; its parameters are kept in SQLiteLockParameter.
    /// </summary>
    internal class SQLiteParameterFile : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// A plain column with no index. Parameter rows are looked up by their own FileName column,
        /// not through this row.
        /// </summary>
        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        /// <summary>
        /// ClearCacheData leaves this table in place. Only ClearDatabase empties it.
        /// </summary>
        [Column("Version")]
        public int Version { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ParameterFile o)
            {
                Name = o.Name;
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

            if (modelObject is ParameterFile o)
            {
                o.Name = Name;
                o.Version = Version;
                return true;
            }

            return false;
        }
    }
}
