using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Planned workshifts.
    /// </summary>
    public class PlannedWorkshiftCollection : IdentifiableObjectCollection<PlannedWorkshift>
    {
    }
}
