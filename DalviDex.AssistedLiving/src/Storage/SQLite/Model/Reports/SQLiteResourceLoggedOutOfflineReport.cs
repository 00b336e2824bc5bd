/*
 * Stores a resource's offline logout as a SQLite row, holding the resource id and the logout time
 * alongside SQLiteReport's Submitted and Created columns. Both mapping methods delegate to the
 * base first, then copy ResourceId and LoggedOutAt. They return false when the base fails or the
 * object is not a ResourceLoggedOutOfflineReport.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model.Reports
{
    internal class SQLiteResourceLoggedOutOfflineReport : SQLiteReport
    {
        /// <summary>
        /// The column constants repeat the Column attribute names below.
        /// </summary>
        internal static readonly string TABLE_NAME = "ResourceLoggedOutOfflineReports";
        internal static readonly string COLUMN_RESOURCE_ID = "ResourceId";
        internal static readonly string COLUMN_LOGGED_OUT_AT = "LoggedOutAt";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("LoggedOutAt")]
        public DateTime LoggedOutAt { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // A false from the base chain ends mapping before the logout fields are read.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedOutOfflineReport o)
            {
                ResourceId = o.ResourceId;
                LoggedOutAt = o.LoggedOutAt;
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

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedOutOfflineReport o)
            {
                o.ResourceId = ResourceId;
                o.LoggedOutAt = LoggedOutAt;
                return true;
            }

            return false;
        }
    }
}
