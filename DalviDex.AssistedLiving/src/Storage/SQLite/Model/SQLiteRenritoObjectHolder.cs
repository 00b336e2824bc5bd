/*
 * Abstract row base that adds a Fullname column to the identity columns of
 * SQLiteIdentifiableObject, for tables whose models derive from RenritoObjectHolder. Subclasses
 * extend the two mapping methods, which run the base mapping first and then copy Fullname between
 * row and model.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model
{
    public abstract class SQLiteRenritoObjectHolder : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        // --------------------------------
        // Constant column names
        // --------------------------------.
        internal static readonly string COLUMN_FULLNAME = "Fullname";

        // --------------------------------
        // Database columns:
        // --------------------------------.

        /// <summary>
        /// <inheritdoc cref="DalviDex.AssistedLiving.Model.RenritoObjectHolder.Fullname"/>
        /// </summary>
        [Column("Fullname")]
        public string Fullname { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // The model must derive from RenritoObjectHolder; otherwise Fullname is not copied
            // and false is returned.
            if (modelObject is DalviDex.AssistedLiving.Model.RenritoObjectHolder model)
            {
                Fullname = model.Fullname;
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

            // Same order in the reverse direction: base fields are written to the model first, so
            // a type mismatch here returns false after they are already set.
            if (modelObject is DalviDex.AssistedLiving.Model.RenritoObjectHolder model)
            {
                model.Fullname = Fullname;
                return true;
            }

            return false;
        }
    }
}
