using SharedCore.Model;

namespace DalviDex.AssistedLiving.TimeAndAttendance.Model
{
    /// <summary>
    /// Performed client activities (visits).
    /// </summary>
    public class PerformedClientActivityCollection : IdentifiableObjectCollection<PerformedClientActivity>
    {
    }
}
