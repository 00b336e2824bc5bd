using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Specified time categories.
    /// </summary>
    public class SpecifiedTimeCategoryCollection : IdentifiableObjectCollection<SpecifiedTimeCategory>
    {
    }
}
