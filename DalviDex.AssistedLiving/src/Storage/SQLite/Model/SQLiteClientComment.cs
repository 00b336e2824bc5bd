/*
 * Keeps a client comment, with its subject and body, as a SQLite row found through the indexed
 * ClientId. It copies the three columns to and from a ClientComment once the base mapping has
 * succeeded.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a client comment, found by ClientId.
    /// </summary>
    internal class SQLiteClientComment : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// Subject and Body start as empty strings for rows created without a model.
        /// </summary>
        [Column("Subject")]
        public string Subject { get; set; } = string.Empty;

        [Column("Body")]
        public string Body { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // Returns false, leaving these columns unset, when the base mapping fails or the model
            // is not a ClientComment.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ClientComment o)
            {
                ClientId = o.ClientId;
                Subject = o.Subject;
                Body = o.Body;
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

            // Copies the columns back onto the model under the same type check.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientComment o)
            {
                o.ClientId = ClientId;
                o.Subject = Subject;
                o.Body = Body;
                return true;
            }

            return false;
        }
    }
}
