using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Performed workshifts of a resource.
    /// </summary>
    public class WorkshiftCollection : IdentifiableObjectCollection<PerformedWorkshift>
    {
    }
}
