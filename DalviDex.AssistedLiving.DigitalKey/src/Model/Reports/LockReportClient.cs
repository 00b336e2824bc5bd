using SharedCore.Model;

namespace DalviDex.AssistedLiving.DigitalKey.Model.Reports
{
    /// <summary>
    /// Links one client to one lock report by the report's ObjectId.
    /// </summary>
    public class LockReportClient : IdentifiableObject
    {
        public string ClientId { get; set; } = string.Empty;

        public string LockReportId { get; set; } = string.Empty;
    }

    public class LockReportClientCollection : IdentifiableObjectCollection<LockReportClient>
    {
    }
}
