using DalviDex.AssistedLiving.Model.Reports;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Base of every report about a lock. Each subclass is stored in its own table until it has
    /// been sent; the clients it concerns are kept apart as LockReportClient rows.
    /// </summary>
    public abstract class LockReport : Report
    {
        public string LockId { get; set; } = string.Empty;

        public string LocationId { get; set; } = string.Empty;

        public string MobilePhoneId { get; set; } = string.Empty;

        public string OrganizationId { get; set; } = string.Empty;

        public string ResourceId { get; set; } = string.Empty;
    }
}
