/*
 * Records that one resource has read one client message, with one SQLite row per read. Both ids
 * are indexed, and the two map methods copy the id pair between row and model after the base
 * mapping succeeds.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type marking a client message read by a resource; found by message id and resource id.
    /// </summary>
    internal class SQLiteClientMessageReadBy : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ClientMessageId")]
        [Indexed]
        public string ClientMessageId { get; set; } = string.Empty;

        /// <summary>
        /// Indexed here is not unique, so the row type itself does not stop a second row for the
        /// same message and resource pair.
        /// </summary>
        [Column("ResourceId")]
        [Indexed]
        public string ResourceId { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // A failed base mapping returns false before either id is set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ClientMessageReadBy o)
            {
                ClientMessageId = o.ClientMessageId;
                ResourceId = o.ResourceId;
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

            // Only a ClientMessageReadBy model is filled; any other type returns false.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientMessageReadBy o)
            {
                o.ClientMessageId = ClientMessageId;
                o.ResourceId = ResourceId;
                return true;
            }

            return false;
        }
    }
}
