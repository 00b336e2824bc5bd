/*
 * Stores an app version report as a SQLite row: DeviceId, Version and UpdatedAt, on top of the
 * Submitted and Created columns from SQLiteReport. Each mapping method lets the base copy its
 * fields first and then copies these three. It returns false when the base fails or the object is
 * not an AppVersionReport.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model.Reports
{
    internal class SQLiteAppVersionReport : SQLiteReport
    {
        /// <summary>
        /// These constants must stay equal to the Column attribute strings below, since they name
        /// the same columns.
        /// </summary>
        internal static readonly string COLUMN_DEVICE_ID = "DeviceId";
        internal static readonly string COLUMN_VERSION = "Version";
        internal static readonly string COLUMN_UPDATED_AT = "UpdatedAt";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("DeviceId")]
        public string DeviceId { get; set; } = string.Empty;

        [Column("Version")]
        public string Version { get; set; } = string.Empty;

        [Column("UpdatedAt")]
        public DateTime UpdatedAt { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // SQLiteReport.MapFromModel requires a Report, so this mapping succeeds only for
            // models that are both a Report and an AppVersionReport.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.AppVersionReport o)
            {
                DeviceId = o.DeviceId;
                Version = o.Version;
                UpdatedAt = o.UpdatedAt;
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

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.AppVersionReport o)
            {
                o.DeviceId = DeviceId;
                o.Version = Version;
                o.UpdatedAt = UpdatedAt;
                return true;
            }

            return false;
        }
    }
}
