using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Planned client activities.
    /// </summary>
    public class PlannedClientActivityCollection : IdentifiableObjectCollection<PlannedClientActivity>
    {
    }
}
