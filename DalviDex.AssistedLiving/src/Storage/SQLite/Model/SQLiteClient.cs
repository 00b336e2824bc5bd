/*
 * Stores a client model as one SQLite row and copies its fields both ways. The inherited base
 * mapping runs first, and this class adds the name, identity, code and confidentiality columns.
 * Every string column starts as an empty string, so a row built without a model holds no null
 * strings until a mapping assigns them.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    /// <summary>
    /// Row type for a client. Id and Fullname come from the holder base; DalviDex.AssistedLiving.DigitalKey reads ObjectId and ExternalId of this
    /// table with raw SQL, so the table keeps the class name.
    /// </summary>
    internal class SQLiteClient : SQLiteRenritoObjectHolder
    {
        // --------------------------------
        // Columns
        // --------------------------------

        [Column("FirstName")]
        public string Firstname { get; set; } = string.Empty;

        /// <summary>
        /// The Column attribute sets the SQL column name, which differs in case from the property
        /// name (LastName against Lastname). Raw SQL must use the column name.
        /// </summary>
        [Column("LastName")]
        public string Lastname { get; set; } = string.Empty;

        [Column("NationalIdNumber")]
        public string NationalIdNumber { get; set; } = string.Empty;

        /// <summary>
        /// Indexed makes sqlite-net create an index on this column, so lookups by ExternalId do not
        /// scan the whole table.
        /// </summary>
        [Column("ExternalId")]
        [Indexed]
        public string ExternalId { get; set; } = string.Empty;

        [Column("QRCode")]
        public string QRCode { get; set; } = string.Empty;

        [Column("ClientNumber")]
        public string ClientNumber { get; set; } = string.Empty;

        /// <summary>
        /// Has no initializer, so a new row starts as not flagged.
        /// </summary>
        [Column("IsConfidentialityFlagged")]
        public bool IsConfidentialityFlagged { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // If the base mapping fails, the method returns false before any client column is set.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // Any object that is not a Client falls through and returns false.
            if (modelObject is DalviDex.AssistedLiving.Model.Client o)
            {
                Firstname = o.Firstname;
                Lastname = o.Lastname;
                NationalIdNumber = o.NationalIdNumber;
                ExternalId = o.ExternalId;
                QRCode = o.QRCode;
                ClientNumber = o.ClientNumber;
                IsConfidentialityFlagged = o.IsConfidentialityFlagged;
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

            // The same order applies in the other direction: base fields first, then these columns
            // are written onto the Client.
            if (modelObject is DalviDex.AssistedLiving.Model.Client o)
            {
                o.Firstname = Firstname;
                o.Lastname = Lastname;
                o.NationalIdNumber = NationalIdNumber;
                o.ExternalId = ExternalId;
                o.QRCode = QRCode;
                o.ClientNumber = ClientNumber;
                o.IsConfidentialityFlagged = IsConfidentialityFlagged;
                return true;
            }

            return false;
        }
    }
}
