/*
 * Stores a ClientLocationMapping as a row with a client id and a location id beside the
 * SQLiteMappingObject columns. Both mapping methods defer to the base first and return false when
 * it fails or when the object is of another type.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a client to a location.
    /// </summary>
    internal class SQLiteClientLocationMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Both ids carry an index, so the lookup runs either way: the locations of a client, or
        /// the clients at a location.
        /// </summary>
        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("LocationId")]
        [Indexed]
        public string LocationId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ClientLocationMapping o)
            {
                ClientId = o.ClientId;
                LocationId = o.LocationId;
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

            if (modelObject is ClientLocationMapping o)
            {
                o.ClientId = ClientId;
                o.LocationId = LocationId;
                return true;
            }

            return false;
        }
    }
}
