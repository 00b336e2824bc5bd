/*
 * Maps one LockParameter to a row of key, integer value, options and position, grouped only by the
 * FileName string. GetLockParameters reads a file's rows by that string, and
 * RemoveAllLockParameter deletes them by the same string.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// One parameter of a parameter file, found by the file's name.
    /// </summary>
    internal class SQLiteLockParameter : SharedCore.Storage.BaseSQLite.Model.SQLiteBaseObject
    {
        /// <summary>
        /// Indexed because both the lookup and the delete in the storage class filter on FileName.
        /// This row has no link to SQLiteParameterFile by ObjectId.
        /// </summary>
        [Column("FileName")]
        [Indexed]
        public string FileName { get; set; } = string.Empty;

        [Column("Key")]
        public string Key { get; set; } = string.Empty;

        [Column("Value")]
        public int Value { get; set; }

        [Column("Options")]
        public int Options { get; set; }

        /// <summary>
        /// Stored as given. Nothing in this class orders rows by it, or checks that two parameters
        /// of one file differ in Key or Position.
        /// </summary>
        [Column("Position")]
        public int Position { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is LockParameter o)
            {
                FileName = o.FileName;
                Key = o.Key;
                Value = o.Value;
                Options = o.Options;
                Position = o.Position;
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

            if (modelObject is LockParameter o)
            {
                o.FileName = FileName;
                o.Key = Key;
                o.Value = Value;
                o.Options = Options;
                o.Position = Position;
                return true;
            }

            return false;
        }
    }
}
