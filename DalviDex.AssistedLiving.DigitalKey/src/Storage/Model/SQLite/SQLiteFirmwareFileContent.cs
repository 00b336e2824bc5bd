/*
 * Stores the downloaded content of a firmware file as one text column on an identifiable row, kept
 * apart from the SQLiteFirmwareFile metadata. The mapping methods copy it only after the base
 * mapping succeeds.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Downloaded content of a firmware file, as a base64 string.
    /// </summary>
    internal class SQLiteFirmwareFileContent : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// The whole file sits in this one string. It stays empty until MapFromModel copies the
        /// model's content.
        /// </summary>
        [Column("Content")]
        public string Content { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is FirmwareFileContent o)
            {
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

            if (modelObject is FirmwareFileContent o)
            {
                o.Content = Content;
                return true;
            }

            return false;
        }
    }
}
