/*
 * Holds one client address as a SQLite row with a non-unique indexed ClientId, so several address
 * rows can share one client and be found by it. MapFromModel and MapToModel copy the eight columns
 * between the row and a ClientAddress, but only after the base mapping succeeds.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a client address, found by ClientId.
    /// </summary>
    internal class SQLiteClientAddress : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("MainAddress")]
        public string MainAddress { get; set; } = string.Empty;

        [Column("CareOf")]
        public string CareOf { get; set; } = string.Empty;

        [Column("ZipCode")]
        public string ZipCode { get; set; } = string.Empty;

        [Column("City")]
        public string City { get; set; } = string.Empty;

        [Column("DoorCode")]
        public string DoorCode { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so a new row starts as not secret.
        /// </summary>
        [Column("IsSecret")]
        public bool IsSecret { get; set; }

        /// <summary>
        /// sqlite-net stores an enum by its underlying value unless told otherwise, so renumbering
        /// ClientAddressType members changes how existing rows read back.
        /// </summary>
        [Column("AddressType")]
        public DalviDex.AssistedLiving.Model.ClientAddressType AddressType { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // A false result from the base mapping stops the method before any address column is
            // set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // A model of any other type returns false.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientAddress o)
            {
                ClientId = o.ClientId;
                MainAddress = o.MainAddress;
                CareOf = o.CareOf;
                ZipCode = o.ZipCode;
                City = o.City;
                DoorCode = o.DoorCode;
                IsSecret = o.IsSecret;
                AddressType = o.AddressType;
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

            // Copies every column back, including IsSecret and AddressType, so the model mirrors
            // the row.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientAddress o)
            {
                o.ClientId = ClientId;
                o.MainAddress = MainAddress;
                o.CareOf = CareOf;
                o.ZipCode = ZipCode;
                o.City = City;
                o.DoorCode = DoorCode;
                o.IsSecret = IsSecret;
                o.AddressType = AddressType;
                return true;
            }

            return false;
        }
    }
}
