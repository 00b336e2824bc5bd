/*
 * Stores a WentNFCReport in the report queue table and rebuilds it on read, with the NFC id and
 * four related identifiers as extra string columns beside the shared report columns. Each
 * direction gates the field copy on the base mapping and on the model type, returning true only
 * when both hold.
 */
using SQLite;
using DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Storage.SQLite.Model.Reports
{
    /// <summary>
    /// Row of a queued WentNFCReport.
    /// </summary>
    internal class SQLiteWentNFCReport : DalviDex.AssistedLiving.Storage.SQLite.Model.Reports.SQLiteReport
    {
        [Column("NFCId")]
        public string NFCId { get; set; } = string.Empty;

        [Column("ClientId")]
        public string ClientId { get; set; } = string.Empty;

        [Column("OrganizationId")]
        public string OrganizationId { get; set; } = string.Empty;

        [Column("ResourceId")]
        public string ResourceId { get; set; } = string.Empty;

        [Column("MobilePhoneId")]
        public string MobilePhoneId { get; set; } = string.Empty;

        public override bool MapFromModel(object modelObject)
        {
            // Returning at once on a base failure keeps a partly mapped row from reporting
            // success.
            if (!base.MapFromModel(modelObject))
            {
                return false;
            }
            if (modelObject is WentNFCReport o)
            {
                NFCId = o.NFCId;
                ClientId = o.ClientId;
                OrganizationId = o.OrganizationId;
                ResourceId = o.ResourceId;
                MobilePhoneId = o.MobilePhoneId;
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
            // Each assignment overwrites the model's current value, including with an empty string
            // when the row never had one set.
            if (modelObject is WentNFCReport o)
            {
                o.NFCId = NFCId;
                o.ClientId = ClientId;
                o.OrganizationId = OrganizationId;
                o.ResourceId = ResourceId;
                o.MobilePhoneId = MobilePhoneId;
                return true;
            }
            return false;
        }
    }
}
