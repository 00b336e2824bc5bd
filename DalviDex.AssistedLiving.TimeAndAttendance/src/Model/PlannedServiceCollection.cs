using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Services planned for a planned client activity.
    /// </summary>
    public class PlannedServiceCollection : IdentifiableObjectCollection<PlannedService>
    {
    }
}
