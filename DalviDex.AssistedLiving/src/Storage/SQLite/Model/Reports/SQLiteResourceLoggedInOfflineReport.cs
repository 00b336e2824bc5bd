/*
 * Stores a resource's offline login as a SQLite row: the resource id and the login time, plus the
 * Submitted and Created columns from SQLiteReport. Table and column names are exposed as
 * constants. The mapping methods delegate to the base first and then copy the two fields. They
 * return false when the base fails or the object is not a ResourceLoggedInOfflineReport.
 */
using System;
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model.Reports
{
    internal class SQLiteResourceLoggedInOfflineReport : SQLiteReport
    {
        internal static readonly string TABLE_NAME = "ResourceLoggedInOfflineReports";
        internal static readonly string COLUMN_RESOURCE_ID = "ResourceId";
        internal static readonly string COLUMN_LOGGED_IN_AT = "LoggedInAt";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("LoggedInAt")]
        public DateTime LoggedInAt { get; set; }

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedInOfflineReport o)
            {
                ResourceId = o.ResourceId;
                LoggedInAt = o.LoggedInAt;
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

            // If the base already wrote Submitted and Created but this type check fails, the
            // object keeps those writes while false is returned.
            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ResourceLoggedInOfflineReport o)
            {
                o.ResourceId = ResourceId;
                o.LoggedInAt = LoggedInAt;
                return true;
            }

            return false;
        }
    }
}
