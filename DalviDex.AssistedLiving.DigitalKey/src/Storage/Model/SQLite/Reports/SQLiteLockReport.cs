/*
 * Holds the columns shared by every queued lock report row: the lock, location, mobile phone,
 * organization and resource ids. It sits between SQLiteReport and each concrete report row, and
 * its map methods run SQLiteReport's mapping first and then copy these five ids. Derived rows call
 * this mapping before copying their own fields, so a model that is not a LockReport stops every
 * derived mapping here.
 */
using SQLite;
using DalviDex.AssistedLiving.DigitalKey.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Storage.Model.SQLite.Reports
{
    /// <summary>
    /// Base of the lock report rows: the report columns of SQLiteReport plus the lock, location,
    /// phone, organization and staff member the report is about.
    /// </summary>
    internal abstract class SQLiteLockReport : DalviDex.AssistedLiving.Storage.SQLite.Model.Reports.SQLiteReport
    {
        /// <summary>
        /// Each id column starts empty, so a row that has not been mapped holds no null ids.
        /// </summary>
        [Column("LockId")]
        public string LockId { get; set; } = string.Empty;

        [Column("LocationId")]
        public string LocationId { get; set; } = string.Empty;

        [Column("MobilePhoneId")]
        public string MobilePhoneId { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        /// <summary>
        /// Order matters: SQLiteReport's columns are filled first, and false from there returns at
        /// once, so the ids below are never touched.
        /// </summary>
        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            // A model that passes SQLiteReport's check but is not a LockReport returns false with
            // only the SQLiteReport columns filled.
            if (modelObject is LockReport report)
            {
                LockId = report.LockId;
                LocationId = report.LocationId;
                MobilePhoneId = report.MobilePhoneId;
                OrganizationId = report.OrganizationId;
                ResourceId = report.ResourceId;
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

            // Copies the five ids back onto the model; derived rows then add their own fields on
            // top of these.
            if (modelObject is LockReport report)
            {
                report.LockId = LockId;
                report.LocationId = LocationId;
                report.MobilePhoneId = MobilePhoneId;
                report.OrganizationId = OrganizationId;
                report.ResourceId = ResourceId;
                return true;
            }

            return false;
        }
    }
}
