using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A comment on a planned client activity.
    /// </summary>
    public class PlannedClientActivityComment : IdentifiableObject
    {
        public string PlannedClientActivityId { get; set; } = string.Empty;
    }
}
