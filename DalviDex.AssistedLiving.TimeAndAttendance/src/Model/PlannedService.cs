using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A service planned for a planned client activity.
    /// </summary>
    public class PlannedService : IdentifiableObject
    {
        public string PlannedClientActivityId { get; set; } = string.Empty;
        public string ServiceId { get; set; } = string.Empty;
    }
}
