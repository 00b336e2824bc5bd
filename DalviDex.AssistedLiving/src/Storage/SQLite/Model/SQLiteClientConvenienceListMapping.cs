/*
 * Links a resource and a client on a convenience list of a given type, stored as one SQLite row.
 * Both ids are indexed, so lookups from either side use an index. The two map methods copy
 * ResourceId, ClientId, Type and Created between row and model after the base mapping succeeds.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type putting a client on a resource's convenience list of a given type.
    /// </summary>
    internal class SQLiteClientConvenienceListMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ResourceId")]
        [Indexed]
        public string ResourceId { get; set; } = string.Empty;

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        /// <summary>
        /// sqlite-net stores this enum by its underlying value unless told otherwise, so
        /// renumbering ClientConvenienceListType changes how existing rows read back.
        /// </summary>
        [Column("Type")]
        public DalviDex.AssistedLiving.Model.ClientConvenienceListType Type { get; set; }

        /// <summary>
        /// Copied unchanged in both directions; this class does no time zone conversion.
        /// </summary>
        [Column("Created")]
        public DateTime Created { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // If the base mapping fails, the method returns false before any of these columns is
            // set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ClientConvenienceListMapping o)
            {
                ResourceId = o.ResourceId;
                ClientId = o.ClientId;
                Type = o.Type;
                Created = o.Created;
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

            // A model of another type returns false without being written to.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientConvenienceListMapping o)
            {
                o.ResourceId = ResourceId;
                o.ClientId = ClientId;
                o.Type = Type;
                o.Created = Created;
                return true;
            }

            return false;
        }
    }
}
