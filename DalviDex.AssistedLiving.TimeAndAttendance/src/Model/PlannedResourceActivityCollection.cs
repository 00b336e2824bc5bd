using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Planned resource activities.
    /// </summary>
    public class PlannedResourceActivityCollection : IdentifiableObjectCollection<PlannedResourceActivity>
    {
    }
}
