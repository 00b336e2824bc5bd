/*
 * Maps a setting that belongs to one resource between its model and a SQLite row. Like the core
 * setting row, it copies fields only after the base mapping succeeds, and it carries ResourceId as
 * well as Key and Value.
 */
using SharedCore.Settings.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace SharedCore.Settings.Storage.SQLite
{
    /// <summary>
    /// Row of a resource setting, one per resource and key.
    /// </summary>
    internal class SQLiteResourceSetting : SQLiteBaseObject
    {
        /// <summary>
        /// ResourceId and Key share one named unique index with ResourceId first, so the pair is
        /// unique: one resource cannot hold a key twice, but two resources can use the same key.
        /// </summary>
        [Column("ResourceId")]
        [Indexed(Name = "ResourceSettingKey", Order = 1, Unique = true)]
        public string ResourceId { get; set; } = string.Empty;

        [Column("Key")]
        [Indexed(Name = "ResourceSettingKey", Order = 2, Unique = true)]
        public string Key { get; set; } = string.Empty;

        [Column("Value")]
        public string Value { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ResourceSetting setting)
            {
                ResourceId = setting.ResourceId;
                Key = setting.Key;
                Value = setting.Value;
                return true;
            }

            return false;
        }

        /// <summary>
        /// When the target is not a ResourceSetting, this returns false without copying, and the
        /// model keeps only what the base mapping set.
        /// </summary>
        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is ResourceSetting setting)
            {
                setting.ResourceId = ResourceId;
                setting.Key = Key;
                setting.Value = Value;
                return true;
            }

            return false;
        }
    }
}
