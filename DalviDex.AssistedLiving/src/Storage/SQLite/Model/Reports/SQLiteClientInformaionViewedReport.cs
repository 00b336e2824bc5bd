/*
 * Stores a record of client information being viewed as a SQLite row. It holds the device,
 * organization, resource and client ids and the page path, plus the Submitted and Created columns
 * inherited from SQLiteReport. MapFromModel copies a ClientInformaionViewedReport into the row,
 * and MapToModel copies the row back. Both run the base mapping first and return false if it fails
 * or the object is of another type.
 */
using SQLite;

namespace DalviDex.AssistedLiving.Storage.SQLite.Model.Reports
{
    internal class SQLiteClientInformaionViewedReport : SQLiteReport
    {
        /// <summary>
        /// These constants equal the Column attribute names below and refer to the same columns.
        /// </summary>
        internal static readonly string COLUMN_DEVICE_ID = "DeviceId";
        internal static readonly string COLUMN_ORGANIZATION_ID = "OrganizationId";
        internal static readonly string COLUMN_RESOURCE_ID = "ResourceId";
        internal static readonly string COLUMN_CLIENT_ID = "ClientId";
        internal static readonly string COLUMN_PAGE_PATH = "PagePath";

        // --------------------------------
        // Columns
        // --------------------------------

        [Column("DeviceId")]
        public string DeviceId { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [Column("PagePath")]
        public string PagePath { get; set; } = string.Empty;

        // --------------------------------
        // Methods
        // --------------------------------

        public override bool MapFromModel(object modelObject)
        {
            // The base mapping copies Submitted and Created only when the object is a Report, so a
            // false here skips the field copy entirely.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }

            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ClientInformaionViewedReport o)
            {
                DeviceId = o.DeviceId;
                OrganizationId = o.OrganizationId;
                ResourceId = o.ResourceId;
                ClientId = o.ClientId;
                PagePath = o.PagePath;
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

            // If the base already wrote its fields but this type check fails, the object stays
            // partly updated while false is returned.
            if (modelObject is DalviDex.AssistedLiving.Model.Reports.ClientInformaionViewedReport o)
            {
                o.DeviceId = DeviceId;
                o.OrganizationId = OrganizationId;
                o.ResourceId = ResourceId;
                o.ClientId = ClientId;
                o.PagePath = PagePath;
                return true;
            }

            return false;
        }
    }
}
