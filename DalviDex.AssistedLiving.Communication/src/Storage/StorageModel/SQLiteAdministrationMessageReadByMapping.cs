/*
 * Maps an AdministrationMessageReadByMapping to and from its SQLite row, carrying only the message
 * id and resource id on top of what the base mapping object copies. Each direction runs the base
 * mapping first and returns false when that fails or when the model is of another type.
 */
using DalviDex.AssistedLiving.Communication.Model;
using SharedCore.Storage.BaseSQLite.Model;
using SQLite;

namespace DalviDex.AssistedLiving.Communication.Storage.StorageModel
{
    /// <summary>
    /// SQLite row linking an administration message to a resource that has read it.
    /// </summary>
    class SQLiteAdministrationMessageReadByMapping : SQLiteMappingObject
    {
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is AdministrationMessageReadByMapping mapping)
            {
                MessageId = mapping.MessageId;
                ResourceId = mapping.ResourceId;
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
            if (modelObject is AdministrationMessageReadByMapping mapping)
            {
                mapping.MessageId = MessageId;
                mapping.ResourceId = ResourceId;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Both ids default to empty strings, so a row built without a model never holds null ids.
        /// </summary>
        [Column("MessageId")]
        public string MessageId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;
    }
}
