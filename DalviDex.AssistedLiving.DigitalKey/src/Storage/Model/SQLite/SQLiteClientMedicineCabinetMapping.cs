/*
 * Stores a ClientMedicineCabinetMapping as a row linking one client id to one medicine cabinet id,
 * on top of the SQLiteMappingObject columns. The mapping methods copy the pair only after the base
 * mapping succeeds.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Row linking a client to a medicine cabinet.
    /// </summary>
    internal class SQLiteClientMedicineCabinetMapping : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        /// <summary>
        /// Indexed like MedicineCabinetId, so both directions of the link can be queried.
        /// </summary>
        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("MedicineCabinetId")]
        [Indexed]
        public string MedicineCabinetId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is ClientMedicineCabinetMapping o)
            {
                ClientId = o.ClientId;
                MedicineCabinetId = o.MedicineCabinetId;
                return true;
            }

            // Other model types fall through to false, even after the base mapping has run.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is ClientMedicineCabinetMapping o)
            {
                o.ClientId = ClientId;
                o.MedicineCabinetId = MedicineCabinetId;
                return true;
            }

            return false;
        }
    }
}
