using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A service that can be provided during a client activity.
    /// </summary>
    public class Service : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public ServiceType Type { get; set; }
        public string ServiceCategoryId { get; set; } = string.Empty;
        public string Abbreviation { get; set; } = string.Empty;
        public ServiceUsage Usage { get; set; }
    }
}
