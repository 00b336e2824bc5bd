using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Performed resource activities (tasks).
    /// </summary>
    public class PerformedResourceActivityCollection : IdentifiableObjectCollection<PerformedResourceActivity>
    {
    }
}
