using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// A category of times specified on a client activity.
    /// </summary>
    public class SpecifiedTimeCategory : IdentifiableObject
    {
        public string Name { get; set; } = string.Empty;
        public int SortOrder { get; set; }
        public SpecifiedTimeType SpecifiedTimeType { get; set; }
        public DurationPrecision DurationPrecision { get; set; }
    }
}
