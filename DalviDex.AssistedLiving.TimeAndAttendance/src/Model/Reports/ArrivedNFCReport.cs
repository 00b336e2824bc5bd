using DalviDex.AssistedLiving.Model.Reports;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model.Reports
{
    /// <summary>
    /// Reports that a resource arrived at a client, read from the client's NFC tag.
    /// </summary>
    public class ArrivedNFCReport : Report
    {
        public string NFCId { get; set; } = string.Empty;
        public string ClientId { get; set; } = string.Empty;
        public string OrganizationId { get; set; } = string.Empty;
        public string ResourceId { get; set; } = string.Empty;
        public string MobilePhoneId { get; set; } = string.Empty;
    }
}
