/*
 * Abstract base for report rows, adding a Submitted flag and a Created time to the identity
 * columns of SQLiteIdentifiableObject. Subclasses call these mapping methods first and add their
 * own fields only if they return true. So every report model must be a Report for its row to map.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model.Reports
{
    public abstract class SQLiteReport : SharedCore.Storage.BaseSQLite.Model.SQLiteIdentifiableObject
    {
        // --------------------------------
        // Constant column names
        // --------------------------------
        internal static readonly string COLUMN_SUBMITTED = "Submitted";
        internal static readonly string COLUMN_CREATED = "Created";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("Submitted")]
        public bool Submitted { get; set; }

        [Column("Created")]
        public DateTime Created { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // Runs the identity mapping first; a false there stops before Submitted and Created
            // are read.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.Report report)
            {
                Submitted = report.Submitted;
                Created = report.Created;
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

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.Report report)
            {
                // These writes happen only after the base mapping returned true, so a false from
                // it leaves both fields untouched.
                report.Submitted = Submitted;
                report.Created = Created;
                return true;
            }

            return false;
        }
    }
}
