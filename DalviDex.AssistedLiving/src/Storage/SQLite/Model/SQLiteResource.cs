/*
 * Stores a resource row: names, national id number, login name, password mode, salt and value, and
 * the assistance signing method, on top of the identity columns from SQLiteIdentifiableObject.
 * MapFromModel copies all eight fields from a Resource after the base mapping succeeds, and
 * MapToModel copies them back the same way. Either returns false if the base fails or the object
 * is not a Resource. The COLUMN_ constants repeat the Column attribute names and are the names to
 * use when referring to these columns by string.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    internal class SQLiteResource : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        internal static readonly string TABLE_NAME = "Resources";
        internal static readonly string COLUMN_FIRST_NAME = "FirstName";
        internal static readonly string COLUMN_LAST_NAME = "LastName";
        internal static readonly string COLUMN_NATIONAL_ID_NUMBER = "NationalIdNumber";
        internal static readonly string COLUMN_LOGIN_NAME = "LoginName";
        internal static readonly string COLUMN_PASSWORD_MODE = "PasswordMode";
        internal static readonly string COLUMN_PASSWORD_SALT = "PasswordSalt";
        internal static readonly string COLUMN_PASSWORD_VALUE = "PasswordValue";
        internal static readonly string COLUMN_ASSISTANCE_SIGNING_METHOD = "AssistanceSigningMethod";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("FirstName")]
        [MaxLength(32)]
        public string Firstname { get; set; } = string.Empty;

        /// <summary>
        /// The column names are FirstName and LastName while the properties are Firstname and
        /// Lastname, so queries by string must use the column names.
        /// </summary>
        [Column("LastName")]
        [MaxLength(32)]
        public string Lastname { get; set; } = string.Empty;

        [Column("NationalIdNumber")]
        [MaxLength(32)]
        public string NationalIdNumber { get; set; } = string.Empty;

        [Column("LoginName")]
        [MaxLength(32)]
        public string LoginName { get; set; } = string.Empty;

        /// <summary>
        /// Stored as a plain int and copied unchanged in both directions; no range check is made
        /// here.
        /// </summary>
        [Column("PasswordMode")]
        public int PasswordMode { get; set; }

        [Column("PasswordSalt")]
        [MaxLength(32)]
        public string PasswordSalt { get; set; } = string.Empty;

        [Column("PasswordValue")]
        [MaxLength(32)]
        public string PasswordValue { get; set; } = string.Empty;

        [Column("AssistanceSigningMethod")]
        [MaxLength(32)]
        public DalviDex.AssistedLiving.Model.SigningMethod AssistanceSigningMethod { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Resource o)
            {
                // Every field is copied as-is, with no trimming or length check against the
                // MaxLength(32) declarations, which SQLite does not enforce.
                Firstname = o.Firstname;
                Lastname = o.Lastname;
                NationalIdNumber = o.NationalIdNumber;
                LoginName = o.LoginName;
                PasswordMode = o.PasswordMode;
                PasswordSalt = o.PasswordSalt;
                PasswordValue = o.PasswordValue;
                AssistanceSigningMethod = o.AssistanceSigningMethod;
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

            if (modelObject is DalviDex.AssistedLiving.Model.Resource o)
            {
                // Overwrites all eight fields on the model, including the password salt and value.
                o.Firstname = Firstname;
                o.Lastname = Lastname;
                o.NationalIdNumber = NationalIdNumber;
                o.LoginName = LoginName;
                o.PasswordMode = PasswordMode;
                o.PasswordSalt = PasswordSalt;
                o.PasswordValue = PasswordValue;
                o.AssistanceSigningMethod = AssistanceSigningMethod;
                return true;
            }

            return false;
        }
    }
}
