/*
 * Stores a ClientKeySafeMapping as a row holding one client id and one key safe id, on top of the
 * SQLiteMappingObject columns. Each mapping method runs the base first and copies the two ids only
 * when the object is a ClientKeySafeMapping.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a client to a key safe.
    /// </summary>
    internal class SQLiteClientKeySafeMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Both ids are indexed, so the link can be followed from either side: the key safes of a
        /// client, or the clients of a key safe.
        /// </summary>
        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("KeySafeId")]
        [Indexed]
        public string KeySafeId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ClientKeySafeMapping o)
            {
                ClientId = o.ClientId;
                KeySafeId = o.KeySafeId;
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

            if (modelObject is ClientKeySafeMapping o)
            {
                o.ClientId = ClientId;
                o.KeySafeId = KeySafeId;
                return true;
            }

            return false;
        }
    }
}
