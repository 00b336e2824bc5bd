/*
 * Maps one core setting between its model object and a SQLite row, copying Key and Value in each
 * direction only after the base class mapping succeeds.
 */
using SharedCore.Settings.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.Settings.Storage.SQLite
{
    /// <summary>
    /// Row of a core setting, one per key.
    /// </summary>
    internal class SQLiteCoreSetting : SQLiteBaseObject
    {
        /// <summary>
        /// The unique index makes a second row with the same Key fail to insert, so each key is
        /// stored in at most one row.
        /// </summary>
        [Column("Key")]
        [Indexed(Unique = true)]
        public string Key { get; set; } = string.Empty;

        [Column("Value")]
        public string Value { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Any object other than a CoreSetting returns false and leaves Key and Value
            // unchanged, even though the base mapping has already run.
            if (modelObject is CoreSetting setting)
            {
                Key = setting.Key;
                Value = setting.Value;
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

            if (modelObject is CoreSetting setting)
            {
                setting.Key = Key;
                setting.Value = Value;
                return true;
            }

            return false;
        }
    }
}
