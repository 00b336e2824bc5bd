/*
 * Stores a Location row. The base SQLiteRenritoObjectHolder maps its own columns, and this class
 * adds the placement, a description and a postal address split into street address, zip code and
 * city, all as plain text. Both mapping methods chain to the base first and return false for any
 * model type other than Location.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite
{
    /// <summary>
    /// Location (a door or room) holding locks.
    /// </summary>
    internal class SQLiteLocation : DalviDex.AssistedLiving.Storage.SQLite.Model.SQLiteRenritoObjectHolder
    {
        [Column("LockPlacement")]
        public string LockPlacement { get; set; } = string.Empty;

        [Column("Description")]
        public string Description { get; set; } = string.Empty;

        [Column("Address")]
        public string Address { get; set; } = string.Empty;

        /// <summary>
        /// Kept as a string, so leading zeros and letters in postal codes survive.
        /// </summary>
        [Column("ZipCode")]
        public string ZipCode { get; set; } = string.Empty;

        [Column("City")]
        public string City { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is Location o)
            {
                LockPlacement = o.LockPlacement;
                Description = o.Description;
                Address = o.Address;
                ZipCode = o.ZipCode;
                City = o.City;
                return true;
            }

            // Returns false for other types, even though the base columns were already copied.
            return false;
        }

        public override bool MapToModel(object modelObject)
        {
            if (!base.MapToModel(modelObject))
            {
                return false;
            }

            if (modelObject is Location o)
            {
                o.LockPlacement = LockPlacement;
                o.Description = Description;
                o.Address = Address;
                o.ZipCode = ZipCode;
                o.City = City;
                return true;
            }

            return false;
        }
    }
}
