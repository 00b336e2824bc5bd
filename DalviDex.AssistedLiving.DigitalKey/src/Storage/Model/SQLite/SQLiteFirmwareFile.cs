/*
 * Stores the metadata of a FirmwareFile as a row. The content itself lives in a separate
 * SQLiteFirmwareFileContent row, so loading this row does not load the content. MapFromModel and
 * MapToModel copy all eight columns after the SQLiteIdentifiableObject base mapping, and return
 * false for any other model type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Metadata of a firmware file; the content is kept in SQLiteFirmwareFileContent under the same
    /// ObjectId.
    /// </summary>
    internal class SQLiteFirmwareFile : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        /// <summary>
        /// Indexed, so a firmware file can be found by UUID as well as by its ObjectId.
        /// </summary>
        [Column("UUID")]
        [Indexed]
        public string UUID { get; set; } = string.Empty;

        [Column("Name")]
        public string Name { get; set; } = string.Empty;

        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        [Column("ArchitectureType")]
        public FirmwareArchitectureType ArchitectureType { get; set; }

        [Column("ContentType")]
        public FirmwareContentType ContentType { get; set; }

        [Column("IsCritical")]
        public bool IsCritical { get; set; }

        [Column("IsB3Fota")]
        public bool IsB3Fota { get; set; }

        /// <summary>
        /// Copied from the model in both directions. Nothing in this class checks it against
        /// whether a SQLiteFirmwareFileContent row actually exists.
        /// </summary>
        [Column("HasDownloadedContent")]
        public bool HasDownloadedContent { get; set; }

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is FirmwareFile o)
            {
                UUID = o.UUID;
                Name = o.Name;
                Description = o.Description;
                ArchitectureType = o.ArchitectureType;
                ContentType = o.ContentType;
                IsCritical = o.IsCritical;
                IsB3Fota = o.IsB3Fota;
                HasDownloadedContent = o.HasDownloadedContent;
                return true;
            }

            // Reached for any model type other than FirmwareFile, after the base columns have
            // already been copied.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is FirmwareFile o)
            {
                o.UUID = UUID;
                o.Name = Name;
                o.Description = Description;
                o.ArchitectureType = ArchitectureType;
                o.ContentType = ContentType;
                o.IsCritical = IsCritical;
                o.IsB3Fota = IsB3Fota;
                o.HasDownloadedContent = HasDownloadedContent;
                return true;
            }

            return false;
        }
    }
}
