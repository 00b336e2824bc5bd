using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A service provided during a performed client activity.
    /// </summary>
    public class ProvidedService : IdentifiableObject
    {
        public string ClientActivityId { get; set; } = string.Empty;
        public string ServiceId { get; set; } = string.Empty;
    }
}
