using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A time specified on a performed client activity.
    /// </summary>
    public class PerformedSpecifiedTime : IdentifiableObject
    {
        public string PerformedClientActivityId { get; set; } = string.Empty;
        public string SpecifiedTimeCategoryId { get; set; } = string.Empty;
        public int Duration { get; set; }
    }
}
