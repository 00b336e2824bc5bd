/*
 * Holds one client phone number as a SQLite row with a non-unique indexed ClientId, so several
 * numbers can belong to one client and be found by it. The map methods copy number, secrecy flag
 * and type between row and model after the base mapping succeeds.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a client phone number, found by ClientId.
    /// </summary>
    internal class SQLiteClientPhoneNumber : SharedCore.Storage.BaseSQLite.Model.SQLiteMappingObject
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ClientId")]
        [Indexed]
        public string ClientId { get; set; } = string.Empty;

        [Column("Number")]
        public string Number { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so a new row starts as not secret.
        /// </summary>
        [Column("IsSecret")]
        public bool IsSecret { get; set; }

        /// <summary>
        /// sqlite-net stores this enum by its underlying value unless told otherwise, so
        /// renumbering ClientPhoneNumberType changes how existing rows read back.
        /// </summary>
        [Column("PhoneNumberType")]
        public DalviDex.AssistedLiving.Model.ClientPhoneNumberType PhoneNumberType { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // A failed base mapping returns false before any phone column is set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.ClientPhoneNumber o)
            {
                ClientId = o.ClientId;
                Number = o.Number;
                IsSecret = o.IsSecret;
                PhoneNumberType = o.PhoneNumberType;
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

            // Copies all four columns back onto a ClientPhoneNumber; a model of any other type
            // returns false.
            if (modelObject is DalviDex.AssistedLiving.Model.ClientPhoneNumber o)
            {
                o.ClientId = ClientId;
                o.Number = Number;
                o.IsSecret = IsSecret;
                o.PhoneNumberType = PhoneNumberType;
                return true;
            }

            return false;
        }
    }
}
